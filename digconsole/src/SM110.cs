/*
 * Declares entry points into the native SMScaleAPI.dll, the sequential structs they marshal, and
 * the SM110 wrapper that the console program calls. SM110 keeps the socket handle returned by the
 * native connect call in a static field, and sendPlu and disconnectScale both pass that handle
 * back to the library. sendPlu turns one comma-separated line of at least 19 fields into a PluFIle
 * record and reports success only when the native send returns 6. WriteMessage appends a
 * timestamped entry to sm110.log in the working directory, opening and closing the file on each
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using System.Runtime.InteropServices;

namespace digconsole
{

    //DLL调用类
    public class DllCall
    {
        /// <summary>
        /// Each import uses StdCall. Where EntryPoint is given, it maps the C# name to a different
        /// native export name, such as Connect to ConnectScale; imports without it bind to an
        /// export of the same name. The returned int from Connect is the socket handle that every
        /// other call takes as sock.
        /// </summary>
        [DllImport("SMScaleAPI.dll", EntryPoint = "ConnectScale", CallingConvention = CallingConvention.StdCall)]
        public static extern int Connect(String IPAddr, Int32 Port);

        //断开连接
        [DllImport("SMScaleAPI.dll", EntryPoint = "CloseConnect", CallingConvention = CallingConvention.StdCall)]
        public static extern int Disconnect(int sock);

        //删除电子秤中所有的Lplu
        [DllImport("SMScaleAPI.dll", EntryPoint = "DelPluFile", CallingConvention = CallingConvention.StdCall)]
        public static extern int DelAllPlus(int sock);

        //下发单个Lplu
        [DllImport("SMScaleAPI.dll", EntryPoint = "SendLPlu", CallingConvention = CallingConvention.StdCall)]
        public static extern int SendLabelPLU(int sock, ref PluFIle PLUData);

        //下发商品类别
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SendMainGroup(int sock, ref MGFile MGData);

        //删除电子秤中所有的MG类别
        [DllImport("SMScaleAPI.dll", EntryPoint = "DelMGFile", CallingConvention = CallingConvention.StdCall)]
        public static extern int DelAllMGs(int sock);

        //下发柜组
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SendDepartment(int sock, ref DeptFile DeptData);

        //删除电子秤中所有的柜组
        [DllImport("SMScaleAPI.dll", EntryPoint = "DelDeptFile", CallingConvention = CallingConvention.StdCall)]
        public static extern int DelAllDepts(int sock);

        //读取单个报表(商品累计统计数据)
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReadPLUTTLTrans(int sock, int RecordNo, ref PLUTotalTranFile plutransitem);

        //删除报表(商品累计统计数据)
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int DelPLUTTLTrans(int sock, int RecordNo);

        //读取单个报表
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReadReceiptTotal(int sock, int RecordNo, ref ReceiptTotal plutransitem);

        //读取单个报表
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReadReceiptDetail(int sock, int RecordNo, ref ReceiptDetail plutransitem);


        //删除报表(交易资料明细)
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int DelReceiptDetailRD(int sock, int RecordNo);

        //删除报表(交易资料统计)
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int DelReceiptTotalRD(int sock, int RecordNo);

        //读取单个报表(清仓)
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReadStock(int sock, int RecordNo, ref StockOperation stockdata);

        //删除报表(清仓)
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int DelStockRD(int sock, int RecordNo);

        //同步秤和PC的时间
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SyncDateTime(int sock);

        //下发自由码
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SendFlexiBarcode(int sock, ref FlexiBarcode barcodedata);

        //下发预置键
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int SendPresetKey(int sock, ref PresetKey pskdata);

        //删除电子秤中所有的预置键
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int DelPSKFile(int sock);


        //读取 条码秤 指定的产品资料内容
        [DllImport("SMScaleAPI.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern int ReadScaleData(int sock, int RecordNo, ref ScaleDataFile scaleDatafile);

    }

        /// <summary>
        /// Sequential layout makes the fields marshal in declaration order, so the field order and
        /// the SizeConst of each inline array must match the native record exactly. Call Initialize
        /// before passing an instance by ref to ReadScaleData, because a new struct has null
        /// arrays.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct ScaleDataFile
        {
            [MarshalAs(UnmanagedType.I4)]
            public Int32 RecordNo;
            [MarshalAs(UnmanagedType.I4)]
            public Int32 RecSize; // size of this structure (it`s for firmware reserved. please initial in constructor.)

            [MarshalAs(UnmanagedType.I4)]
            public Int32 Dept; // Depart. 1-99 (Note : Depart can`t equal 0. So initial must is 1)
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Rct_Shop; // store name on ticket. 0~2
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Lbl_Shop; // store name on label. 0~2
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Preset_Key; // preset key address.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Scale_Code; // scale code.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 I_Lbl_Format; // one ingredient label format. ( 0~63, maybe other size when upload the label format.)
            [MarshalAs(UnmanagedType.I4)]
            public Int32 T_Lbl_Format; // two ingredient label format. ( 0~63, maybe other size when upload the label format.)

            [MarshalAs(UnmanagedType.I4)]
            public Int32 I_Bar_Barcode; // one ingredient barcode. ( 0~127, maybe other size when upload the label format.)
            [MarshalAs(UnmanagedType.I4)]
            public Int32 I_Bar_R_Data; // one ingredient ticket data. ( 0:1:2:3 )
            [MarshalAs(UnmanagedType.I4)]
            public Int32 I_Bar_R_Price_Data; // one ingredient ticket price date. 
            [MarshalAs(UnmanagedType.I4)]
            public Int32 I_Bar_Flag; // one ingredient flag.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 T_Barcode; // two ingredient barcode. ( 0~127, maybe other size when upload the label format.)

            [MarshalAs(UnmanagedType.I4)]
            public Int32 T_Bar_L_Data; // two ingredient label data. ( 0:1:2:3 )
            /// <summary>
            /// Marshalled inline as exactly 10 bytes, not as a pointer to an array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] T_Bar_Fix_L_Data; // two ingredient fixed label data.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 T_Bar_Flag; // two ingredient flag.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 T_Bar_R_Data; // two ingredient ticket data. ( 0:1:2:3 )
            [MarshalAs(UnmanagedType.I4)]
            public Int32 T_Bar_Prt_Rct; // two ingredient print ticket.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Prt_Bar_F1; // print barcode position.

            /// <summary>
            /// Each ByValArray below is likewise an inline buffer of its SizeConst length: 16 here,
            /// 12 for each of the two addresses, and 4 for the version.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Last_Act_Date; // last admin account actor date.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Plu_Call_Low; // use single PLU call low byte special flag.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Plu_Call_Upper; // use single PLU call upper byte special flag.

            [MarshalAs(UnmanagedType.I4)]
            public Int32 Apc_Date; // apc date.

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] Ethernet_Addr; // ethenernet cmac address.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] Ip_Addr; // scale ip address.

            [MarshalAs(UnmanagedType.I4)]
            public Int32 Thermal_Hd_Usage_Ctr; // thermal hand component usage counter.
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Version_Num_Main; // scale firmware version.

            [MarshalAs(UnmanagedType.I4)]
            public Int32 Number_Plu; // PLU number capacity.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Ram_Size; // ram capacity size.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Preset_Group; // preset key used group.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Rct_Sp; // Y Feed ticket.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Program_Update_Chk; // firmware updated check variable.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Mainboard_Type; // hardware main board type.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Plu_Remain; // remain PLU number . It`s same as Number_Plu.
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Data_Update_Date;
            [MarshalAs(UnmanagedType.I4)]
            public Int32 Data_Update_Time;

            /// <summary>
            /// Allocates each inline array at exactly its SizeConst length (10, 16, 12, 12, 4), so
            /// the managed arrays match the declared layout. The integer fields, including RecSize,
            /// are not set here and stay zero.
            /// </summary>
            public void Initialize()
            {
                T_Bar_Fix_L_Data = new byte[10];
                Last_Act_Date = new byte[16];
                Ethernet_Addr = new byte[12];
                Ip_Addr = new byte[12];
                Version_Num_Main = new byte[4];
            }
        }

    //自由码
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct FlexiBarcode
    {
        /// <summary>
        /// Every field is a 4-byte integer in declaration order, and the struct is passed by ref to
        /// SendFlexiBarcode. It has no arrays, so it needs no initializer.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 RecordNo;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 RecSize;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 FlagType;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 ItemDigit;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 PData1Digit;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 PData2Digit;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 MidChkDigit;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 LastChkDigit;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 BarcodeType;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 PData1;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 PData2;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 PData1Shift;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 PData2Shift;
    }

    //折扣
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct SMDiscount
    {
        /// <summary>
        /// A flat record of ten 4-byte integers, laid out in declaration order.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 StartDate;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 StartTime;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 EndDate;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 EndTime;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 FirstLIM;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 Within1stLIM;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 SecondLIM;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 Within2ndLIM;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 DisType;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 MarkDown;
    }

    //电子秤操作类
    public class SM110
    {
        /// <summary>
        /// Socket handle set by connectScale and shared by every SM110 method. It is zero until the
        /// first connect, each connect overwrites it, and disconnectScale does not reset it.
        /// </summary>
        private static int socks;
        /// <summary>
        /// Set only when connectScale fails; a later successful connect leaves the old text in
        /// place.
        /// </summary>
        private static string errMsg;

        public static string getErrMsg()
        {
            return errMsg;
        }

        //连接电子秤
        public static bool connectScale(string ip, int port)
        {
            WriteMessage(ip);
            // Only a positive handle counts as connected; zero or a negative return is treated as
            // failure.
            socks = DllCall.Connect(ip, port);
            if (socks > 0)
            {
                return true;
            }
            errMsg = "连接失败";
            return false;
        }

        //断开连接
        public static bool disconnectScale()
        {
            // The native return value is ignored, so this method reports true in every case.
            DllCall.Disconnect(socks);
            return true;
        }

        //下发单个商品，字段以逗号分隔
        public static bool sendPlu(string strPlu)
        {
            // Fields are split on every comma, so no field value can contain a comma. Lines with
            // fewer than 19 fields are rejected without touching the scale, and any fields after
            // the nineteenth are ignored. A non-numeric value in an integer field makes
            // Convert.ToInt32 throw, and this method does not catch it.
            List<string> fields = new List<string>(strPlu.Split(','));
            if (fields.Count < 19)
            {
                return false;
            }

            PluFIle plu = new PluFIle();
            // Sets up the record's buffers, which the SetBytes calls below copy into.
            plu.Initialize();
            // Fields 0 to 8 map in order to the record's top-level integer settings.
            plu.PLUNo = Convert.ToInt32(fields[0]);
            plu.WeightUnit = Convert.ToInt32(fields[1]);
            plu.UPriceOverride = Convert.ToInt32(fields[2]);
            plu.UPrice = Convert.ToInt32(fields[3]);
            plu.MG = Convert.ToInt32(fields[4]);
            plu.Cost = Convert.ToInt32(fields[5]);
            plu.LabelFormat1 = Convert.ToInt32(fields[6]);
            plu.BarFormat = Convert.ToInt32(fields[7]);
            plu.EANFlags = Convert.ToInt32(fields[8]);

            //商品编码不足10位时在后面补'0'
            string itemCode = fields[9];
            // Short codes are padded on the right to 10 characters, so "12345" becomes
            // "1234500000". Longer codes are kept whole here and cut to the buffer length by
            // SetBytes.
            if (itemCode.Length < 10)
            {
                itemCode += new string('0', 10 - itemCode.Length);
            }
            SetBytes(plu.EAN_Data.ItemCode, itemCode);
            // Fields 10 and 11 complete the barcode data that goes with the item code.
            plu.EAN_Data.BarCodeType = Convert.ToInt32(fields[10]);
            plu.EAN_Data.BarRightData = Convert.ToInt32(fields[11]);

            // Fields 12 to 14 fill only the first multi-barcode entry.
            plu.MBarcode1.MutilBarFunc = Convert.ToInt32(fields[12]);
            SetBytes(plu.MBarcode1.MutilBarData, fields[13]);
            plu.MBarcode1.MutilBarType = Convert.ToInt32(fields[14]);

            // Fields 15 and 16 fill only the first commodity text entry; any other entries keep
            // the values Initialize gave them.
            plu.Commodity[0].TwsFontSize = Convert.ToInt32(fields[15]);
            SetBytes(plu.Commodity[0].TxtValue, fields[16]);

            // Fields 17 and 18 are the last two fields read.
            plu.SBDate = Convert.ToInt32(fields[17]);
            plu.UBDate = Convert.ToInt32(fields[18]);

            // Only a return of exactly 6 counts as success, and every other value makes this
            // method return false.
            if (DllCall.SendLabelPLU(socks, ref plu) != 6)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Encodes the string with Encoding.Default, whose code page depends on the runtime, then
        /// copies at most the destination's length. A shorter string leaves the rest of the buffer
        /// as it was, which is zero after Initialize. A longer one is cut at the byte limit, which
        /// can split a multi-byte character. Passing a null destination throws, which is why the
        /// record is initialized first.
        /// </summary>
        private static void SetBytes(byte[] dstbyt, string srcstr)
        {
            byte[] src = Encoding.Default.GetBytes(srcstr);
            Buffer.BlockCopy(src, 0, dstbyt, 0, Math.Min(src.Length, dstbyt.Length));
        }

        //写日志
        public static void WriteMessage(string msg)
        {
            // OpenOrCreate with write access does not truncate the file, and the relative name
            // puts the log in the process's current directory. Because the file is opened and
            // closed on every call, each entry is on disk before the method returns.
            using (FileStream fs = new FileStream("sm110.log", FileMode.OpenOrCreate, FileAccess.Write))
            {
                using (StreamWriter writer = new StreamWriter(fs))
                {
                    // Without this seek, the writer would start at offset 0 and overwrite the
                    // oldest entries instead of appending.
                    writer.BaseStream.Seek(0, SeekOrigin.End);
                    // "HH" is the 24-hour clock, so morning and evening entries differ.
                    string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    // The format string adds "\n" before WriteLine adds its own line terminator,
                    // so each entry is followed by a blank line.
                    writer.WriteLine("{0}\n", "[" + time + "]" + msg);
                    writer.Flush();
                }
            }
        }
    }
}
