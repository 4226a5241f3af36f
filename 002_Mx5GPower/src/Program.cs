/*
 * Controls the power of a 5G module in an M.2B socket from the command line, through three native
 * functions in mx5Gpower.dll. Main parses the arguments into Options and calls exactly one
 * handler: query, set power, or reset. Each handler turns the 1-based socket index into a 0-based
 * port, calls the native function, and treats a negative result as failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CommandLine;
using CommandLine.Text;

namespace Mx5GPower
{
    class Program
    {
        /// <summary>
        /// PowerStatus is nullable, so leaving out -p can be told apart from passing -p 0.
        /// </summary>
        class Options
        {
            [Option('s', Required = true, HelpText = "-s <#M.2B socket index> (Start from 1)")]
            public Int32 SocketIndex { get; set; }

            [Option('p', Required = false, Default = null, HelpText = "-p <Power status>\n       1 --> power on\n       0 --> power off")]
            public Int32? PowerStatus { get; set; }

            [Option('r', Required = false, Default = null, HelpText = @"Set 5G module hardware reset")]
            public Boolean ModuleReset { get; set; }

            /// <summary>
            /// The library uses these examples in the usage section of its generated help text.
            /// </summary>
            [Usage(ApplicationAlias = "mx-5Gpower-ctl")]
            public static IEnumerable<Example> Examples
            {
                get
                {
                    yield return new Example("Get M.2B socket 1 5G module power status", new Options()
                        { SocketIndex = 1 });
                    yield return new Example("Set M.2B socket 1 5G module power on", new Options()
                        { SocketIndex = 1, PowerStatus = 1 });
                    yield return new Example("Reset M.2B socket 1 5G module", new Options()
                        { SocketIndex = 1, ModuleReset = true });
                }
            }

        }

        /// <summary>
        /// Each native import takes the 0-based port, and a negative return value means failure.
        /// </summary>
        [DllImport("mx5Gpower.dll", CharSet = CharSet.Ansi, SetLastError=true)]
        public static extern Int32 GetPowerStatus(Int32 port);

        [DllImport("mx5Gpower.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern Int32 SetPowerStatus(Int32 port, Int32 status);

        [DllImport("mx5Gpower.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern Int32 ResetModule(Int32 port);

        static void Main(string[] args)
        {
            // The callback runs only when parsing succeeds. -p is checked before -r, so if both
            // are given, only the power is set and the reset is skipped.
            CommandLine.Parser.Default.ParseArguments<Options>(args).WithParsed<Options>(opts => {
                if (!opts.PowerStatus.HasValue && !opts.ModuleReset)
                {
                    GetStatus(opts);
                }
                else if (opts.PowerStatus.HasValue)
                {
                    SetPowerStatus(opts);
                }
                else if (opts.ModuleReset)
                {
                    Reset5GModule(opts);
                }
            });

        }

        static void GetStatus(Options opts)
        {
            // For example, -s 1 becomes port 0. A non-negative result other than 0 or 1 prints
            // nothing.
            int ret = GetPowerStatus(opts.SocketIndex - 1);
            if (ret < 0)
            {
                Console.WriteLine("Failed to get 5G module status");
                return;
            }
            else if (ret == 1)
            {
                Console.WriteLine("5G module status: ON");
                return;
            }
            else if (ret == 0)
            {
                Console.WriteLine("5G module status: OFF");
                return;
            }
        }

        static void SetPowerStatus(Options opts)
        {
            int index = opts.SocketIndex - 1;
            int st = opts.PowerStatus.Value;
            // This call goes to the native two-int overload, not back into this method, because
            // both arguments are ints.
            int ret = SetPowerStatus(index, st);
            if (ret < 0)
            {
                Console.WriteLine("Failed to set 5G module status.");
                return;
            }
            // Any status other than 1 prints the off message, while the value passes to the native
            // call unchanged.
            if (st == 1)
            {
                Console.WriteLine("Set 5G module power on.");
            }
            else
            {
                Console.WriteLine("Set 5G module power off.");
            }
        }

        static void Reset5GModule(Options opts)
        {
            int ret = ResetModule(opts.SocketIndex - 1);
            if (ret < 0)
            {
                Console.WriteLine("Failed to reset 5G module.");
                return;
            }
            Console.WriteLine("5G module reset.");
        }
    }
}
