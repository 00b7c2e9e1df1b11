// Console of the controller stand-in: a person plays the controller here.
using System;
using System.Globalization;
using System.Linq;

namespace FinsPlc
{
    public static class Program
    {
        /// <summary>
        /// Serves FINS on 127.0.0.1 at the port the argument gives (9600 by default) and reads commands:
        /// "w ADDRESS WORD..." writes hex words at a DM address, "r ADDRESS [COUNT]" prints words.
        /// </summary>
        public static void Main(string[] args)
        {
            using (FinsPlc plc = new FinsPlc(args.Length > 0 ? int.Parse(args[0]) : 9600))
            {
                plc.Written += Console.WriteLine;
                Console.WriteLine("FINS controller stand-in on 127.0.0.1:{0} (UDP and TCP)", plc.Port);
                Console.WriteLine("w ADDRESS WORD...  writes hex words at DM ADDRESS, e.g. w 2500 3001 3030 3030 3030 3030 0031");
                Console.WriteLine("r ADDRESS [COUNT]  prints COUNT words from DM ADDRESS");
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    try
                    {
                        if (parts.Length > 2 && parts[0] == "w")
                        {
                            plc.WriteWords(int.Parse(parts[1]), parts.Skip(2).Select(w => ushort.Parse(w, NumberStyles.HexNumber)).ToArray());
                        }
                        else if (parts.Length > 1 && parts[0] == "r")
                        {
                            ushort[] words = plc.ReadWords(int.Parse(parts[1]), parts.Length > 2 ? int.Parse(parts[2]) : 1);
                            Console.WriteLine("DM {0}: {1}", parts[1], string.Join(" ", words.Select(w => w.ToString("X4"))));
                        }
                        else if (parts.Length > 0)
                        {
                            Console.WriteLine("?");
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }
    }
}
