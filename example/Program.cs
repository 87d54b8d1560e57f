// Does the COM host's part: creates KSlRcapr and uses it through its interfaces, as the Delphi client does.
// Arguments: HOST PORT USER PASSWORD.
using System;
using KSlRcaprBD;
using Midas;
class Program
{
    static int Main(string[] args)
    {
        // One object answers on both interfaces, as a COM caller would see it after querying each.
        var objeto = new KSlRcapr();
        IKSlRcapr rcapr = objeto;
        IAppServer servidor = objeto;
        rcapr.Set_Appserver(args[0], args[1]);
        object datos;
        string error;
        // ProgramLogin returns 1 when the server rejects the login, with the server's reason in
        // error.
        if (rcapr.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
        {
            Console.WriteLine("Login rechazado: " + error);
            return 1;
        }
        rcapr.AsignaEmpresa(new object[] { "01" });
        int errores, registros;
        object propietario = null, parametros = DBNull.Value;
        // Sends two rows for the Empleados provider; the Count of -1 below then asks for all of
        // its rows, each one an object[].
        servidor.AS_ApplyUpdates("Empleados", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, 0, out errores, ref propietario);
        foreach (object[] fila in (object[])servidor.AS_GetRecords("Empleados", -1, out registros, 0, null, ref parametros, ref propietario))
        {
            Console.WriteLine(string.Join(" | ", fila));
        }
        Console.WriteLine(registros + " registros; fecha del servidor: " + rcapr.BuscarFechaServidor());
        // Later calls on a disposed object fail with a COMException.
        objeto.Dispose();
        return 0;
    }
}
