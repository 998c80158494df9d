/*
 * Reads a scale IP address and a text file path from the command line, connects to the scale, then
 * sends each line of the file as one product record through SM110.sendPlu and prints a "percent:"
 * line after each one. The connection must succeed first, because connectScale stores the socket
 * handle that every later sendPlu call uses. Arguments, errors and progress are also written to
 * the sm110.log file through SM110.WriteMessage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace digconsole
{
    class Program
    {
        static void Main(string[] args)
        {
            // Registering the code pages provider is what lets Encoding.GetEncoding("gb2312")
            // below resolve on .NET Core; without it that call throws.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Every argument is logged before any validation, so rejected runs still leave a
            // trace.
            for (int i = 0; i < args.Length; i++)
            {
                SM110.WriteMessage(args[i]);
            }

            if (args.Length < 2)
            {
                showMsg("msg:请输入ip地址和文件名称");
                return;
            }

            string ip = args[0];
            List<string> ipParts = new List<string>(ip.Split('.'));
            if (ipParts.Count < 4)
            {
                showMsg("msg:ip地址不符合规则");
                return;
            }

            //端口号 = 2000 + ip地址最后一段
            int port = 2000 + Convert.ToInt32(ipParts[3]);
            if (!SM110.connectScale(ip, port))
            {
                showMsg("msg:连接失败");
                return;
            }
            SM110.WriteMessage("------------");

            ArrayList lines = new ArrayList();
            // The whole file is read into memory before any sending begins, so a read error stops
            // the run before the scale receives anything.
            using (StreamReader reader = new StreamReader(args[1], Encoding.GetEncoding("gb2312")))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine();
                    lines.Add(line);
                }
            }

            SM110.WriteMessage("开始下发");
            for (int i = 0; i < lines.Count; i++)
            {
                // A rejected line is only logged, and the loop goes on to the next line and still
                // prints its percent.
                if (!SM110.sendPlu(lines[i].ToString()))
                {
                    SM110.WriteMessage("下发失败");
                }

                // The percent counts the lines sent so far, and the last line prints 100. With 4
                // lines the output is 25, 50, 75, 100. An empty file prints nothing.
                if (i == lines.Count - 1)
                {
                    Console.Write(string.Format("percent:{0}\n", 100));
                }
                else
                {
                    Console.Write(string.Format("percent:{0}\n", (i + 1) * 100 / lines.Count));
                }
            }
            SM110.WriteMessage("下发结束");
        }

        /// <summary>
        /// The message goes to the log and to stdout, with no trailing newline on the console.
        /// </summary>
        private static void showMsg(string msg)
        {
            SM110.WriteMessage(msg);
            Console.Write(msg);
        }
    }
}
