/*
 * Lays out one product record and its barcode, multi-barcode and text parts as sequential structs,
 * so they can be marshalled to native memory as one block. Each fixed-size buffer is a ByValArray
 * stored inline rather than as a pointer. That is why Initialize must run first: it gives every
 * array its SizeConst length. With default packing the record takes 156 bytes: nine Int32s (36),
 * EANData (20 with padding), MutilBarcode (24), one CommodityText (68) and two more Int32s (8).
 */
using System;
using System.Runtime.InteropServices;

namespace digconsole
{
    //商品资料(Lplu)
    /// <summary>
    /// The record SendLPlu takes. Field order, sizes and the Sequential layout must match the native
    /// record byte for byte.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct PluFIle
    {
        [MarshalAs(UnmanagedType.I4)]
        public Int32 PLUNo;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 WeightUnit;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 UPriceOverride;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 UPrice;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 MG;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 Cost;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 LabelFormat1;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 BarFormat;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 EANFlags;
        public EANData EAN_Data;
        public MutilBarcode MBarcode1;
        /// <summary>
        /// The single CommodityText is stored inline as 68 bytes, a 4-byte size followed by 64 text
        /// bytes, not as a pointer to an array.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public CommodityText[] Commodity;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 SBDate;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 UBDate;

        /// <summary>
        /// Call this before marshalling: every array gets the length of its SizeConst.
        /// </summary>
        public void Initialize()
        {
            EAN_Data.ItemCode = new byte[10];
            MBarcode1.MutilBarData = new byte[16];
            Commodity = new CommodityText[1];
            // This works because an array element is a variable, so the struct field inside it is
            // set in place. PluFIle is itself a struct, so calling Initialize on a copy leaves the
            // original's arrays unset.
            Commodity[0].TxtValue = new byte[64];
        }
    }

    //条码
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct EANData
    {
        /// <summary>
        /// CharSet.Ansi only affects string and char fields, so these bytes are copied as they are,
        /// with no text conversion. The 10 bytes are followed by 2 padding bytes, so BarCodeType
        /// starts at offset 12.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] ItemCode;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 BarCodeType;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 BarRightData;
    }

    //多条码
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct MutilBarcode
    {
        [MarshalAs(UnmanagedType.I4)]
        public Int32 MutilBarFunc;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] MutilBarData;
        [MarshalAs(UnmanagedType.I4)]
        public Int32 MutilBarType;
    }

    //商品文字
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct CommodityText
    {
        [MarshalAs(UnmanagedType.I4)]
        public Int32 TwsFontSize;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] TxtValue;
    }

    // Named only by DllCall's signatures; no code here sends or reads them.
    public struct MGFile { }
    public struct DeptFile { }
    public struct PLUTotalTranFile { }
    public struct ReceiptTotal { }
    public struct ReceiptDetail { }
    public struct StockOperation { }
    public struct PresetKey { }
}
