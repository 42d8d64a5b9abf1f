// Does the part of the Kactus Delphi client: creates KNmDpcriBD.KNmDpcri and calls it.
using System;
using System.Runtime.InteropServices;
using KNmDpcriBD;
namespace KNmDpcriClient
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var gateway = new KNmDpcri();
            try
            {
                object data;
                string error;
                // The first four arguments are required: args[0] and args[1] go to Set_Appserver,
                // args[2] and args[3] form the login pair; with fewer, an IndexOutOfRangeException
                // escapes, since only COMException is caught below.
                gateway.Set_Appserver(args[0], args[1]);
                // A result of 1 means the login was refused: the error text is printed and the
                // process exits with code 1 before any statement runs.
                if (gateway.ProgramLogin(new object[] { args[2], args[3] }, out data, out error) == 1)
                {
                    Console.WriteLine(error);
                    return 1;
                }
                Console.WriteLine("Fecha del servidor: " + gateway.BuscarFechaServidor());
                // Each argument from the fifth on runs as its own statement; a failing one prints
                // its error and the loop goes on to the next.
                for (int i = 4; i < args.Length; i++)
                {
                    if (gateway.EjecutarSQL(new object[] { args[i] }, out data, out error) == 0)
                    {
                        object[] result = (object[])data;
                        Console.WriteLine(result[0] + " filas: " + result[1]);
                    }
                    else
                    {
                        Console.WriteLine(error);
                    }
                }
                Console.WriteLine("Tablas: " + gateway.AS_GetProviderNames());
                gateway.Dispose();
                return 0;
            }
            catch (COMException ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
