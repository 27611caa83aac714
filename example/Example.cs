// The COM client's part: creates KBiVlisc as a client gets it from its ProgId, connects, logs in,
// chooses the company and makes each call once. Arguments: host port user password company.
using System;
using System.Linq;
using System.Text;
using KBiVliscBD;

class Example
{
    /// <summary>
    /// Renders results for the console: arrays become braces holding each item rendered
    /// recursively, byte arrays are decoded as UTF-8, and anything else goes through
    /// Convert.ToString, so null gives an empty string.
    /// </summary>
    static string Show(object value)
    {
        if (value is object[] items)
            return "{" + string.Join(", ", items.Select(Show)) + "}";
        // Checked before the general case, because Convert.ToString(DBNull.Value) gives an empty
        // string that would look like empty text.
        if (value is DBNull)
            return "DBNull";
        return value is byte[] bytes ? Encoding.UTF8.GetString(bytes) : Convert.ToString(value);
    }

    /// <summary>
    /// Needs five arguments in the given order; a missing one throws IndexOutOfRangeException when
    /// its index is first read.
    /// </summary>
    static void Main(string[] args)
    {
        var server = (KBiVlisc)Activator.CreateInstance(typeof(KBiVlisc));
        server.Set_Appserver(args[0], args[1]);
        Console.WriteLine("Set_Appserver: " + args[0] + ":" + args[1]);
        int login = server.ProgramLogin(new object[] { args[2], args[3] }, out object user, out string error);
        Console.WriteLine("ProgramLogin: " + login + " " + Show(user) + " " + error);
        // Only code 1 ends the run; any other code, including 0, goes on to the company and the
        // later calls.
        if (login == 1)
            return;
        server.AsignaEmpresa(new object[] { args[4] });
        Console.WriteLine("AsignaEmpresa: " + args[4]);
        Console.WriteLine("Generic: " + server.Generic(new object[] { "ping", 1 }, out object generic) + " " + Show(generic));
        Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        server.ActualizarSalidas("PRG01");
        Console.WriteLine("ActualizarSalidas: PRG01");
        // The user name from args[2] is also passed as the user code.
        server.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "p", "A", args[2], out object paths);
        Console.WriteLine("BuscarPathProgramaArreglo: " + Show(paths));
        Console.WriteLine("GenerarRMT: " + server.GenerarRMT(new object[] { "PRG01", "2026" }));
        int sql = server.EjecutarSQL(new object[] { "SELECT 1" }, out object rows, out string sqlError);
        Console.WriteLine("EjecutarSQL: " + sql + " " + Show(rows) + " " + sqlError);
        // Both are ref variables shared by the AS_ calls below, so each call receives whatever the
        // previous call left in owner.
        object parameters = "x", owner = "owner";
        object packet = server.AS_GetRecords("Clientes", -1, out int recs, 0, "SELECT * FROM CLIENTES", ref parameters, ref owner);
        Console.WriteLine("AS_GetRecords: " + Show(packet) + " (" + recs + ")");
        Console.WriteLine("AS_ApplyUpdates: " + Show(server.AS_ApplyUpdates("Clientes", Encoding.UTF8.GetBytes("delta"), 0, out int errors, ref owner)) + " (" + errors + " errors)");
        Console.WriteLine("AS_DataRequest: " + Show(server.AS_DataRequest("Clientes", DBNull.Value)));
        Console.WriteLine("AS_GetProviderNames: " + Show(server.AS_GetProviderNames()));
        Console.WriteLine("AS_GetParams: " + Show(server.AS_GetParams("Clientes", ref owner)));
        Console.WriteLine("AS_RowRequest: " + Show(server.AS_RowRequest("Clientes", "row", 1, ref owner)));
        server.AS_Execute("Clientes", "DELETE FROM CLIENTES", ref parameters, ref owner);
        // AS_Execute returns nothing, so its answer is read from owner.
        Console.WriteLine("AS_Execute: " + Show(owner));
        // Comes last because calls made after Dispose fail.
        server.Dispose();
        Console.WriteLine("Dispose: closed");
    }
}
