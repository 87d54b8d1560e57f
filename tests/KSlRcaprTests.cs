using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KSlRcaprBD;
using Xunit;

/// <summary>The stand-in application server, hosted in the test process on a free loopback port.</summary>
public class Servidor : IDisposable
{
    public readonly string Puerto;
    /// <summary>
    /// Settable because Reiniciar and the ServidorCaido test replace the host; Dispose closes
    /// whichever host is current.
    /// </summary>
    public ServiceHost Host;

    public Servidor()
    {
        // Binding to port 0 lets the OS pick a free loopback port; the listener is stopped at once
        // so the service host can take that port.
        var libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
        libre.Stop();
        Host = AppServer.Program.Abrir(Puerto);
    }

    /// <summary>Drops every session by closing the host, and opens a new one on the same port.</summary>
    public void Reiniciar()
    {
        // Closing the host ends every session, so each session's login and company are lost, while
        // the static provider tables live on in this process.
        Host.Close();
        Host = AppServer.Program.Abrir(Puerto);
    }

    public void Dispose()
    {
        Host.Close();
    }
}

/// <summary>
/// xUnit builds one Servidor for all tests of this class and a new KSlRcaprTests for each test, so
/// propietario starts null in every test.
/// </summary>
public class KSlRcaprTests : IClassFixture<Servidor>
{
    readonly Servidor servidor;
    object propietario;

    public KSlRcaprTests(Servidor servidor)
    {
        this.servidor = servidor;
    }

    /// <summary>
    /// The login result is not checked: with an empty clave the server rejects the login, and the
    /// rejected-login test relies on that.
    /// </summary>
    KSlRcapr Conectar(string clave = "clave")
    {
        var rcapr = new KSlRcapr();
        rcapr.Set_Appserver("localhost", servidor.Puerto);
        object datos;
        string error;
        rcapr.ProgramLogin(new object[] { "ana", clave }, out datos, out error);
        return rcapr;
    }

    /// <summary>
    /// Each row goes in as one element of Delta, because the server casts Delta to object[] and
    /// each element to object[], then appends them to the provider's table, creating the table on
    /// first use.
    /// </summary>
    object Aplicar(KSlRcapr rcapr, string proveedor, params object[][] filas)
    {
        int errores;
        return rcapr.AS_ApplyUpdates(proveedor, Array.ConvertAll(filas, f => (object)f), 0, out errores, ref propietario);
    }

    [Fact]
    public void ProgramLogin_DevuelveDatosOElErrorDelServidor()
    {
        var rcapr = new KSlRcapr();
        rcapr.Set_Appserver("localhost", servidor.Puerto);
        object datos;
        string error;
        // A good login returns 0, and the server's pDataOUT starts with the user name; an empty
        // password gives 1 and the server's text Usuario o clave vacíos.
        Assert.Equal(0, rcapr.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        Assert.Equal("ana", ((object[])datos)[0]);
        Assert.Equal(1, rcapr.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
        Assert.Contains("vacíos", error);
    }

    [Fact]
    public void AS_GetProviderNames_ListaLosProveedores()
    {
        var rcapr = Conectar();
        // Applying rows creates the provider, which is how its name gets into the list.
        Aplicar(rcapr, "Nombres", new object[] { 1 });
        Assert.Contains("Nombres", (object[])rcapr.AS_GetProviderNames());
    }

    [Fact]
    public void AS_ApplyUpdates_GuardaLasFilasQueAS_GetRecordsDevuelve()
    {
        var rcapr = Conectar();
        // The server returns null here; the test expects KSlRcapr to hand DBNull.Value back to its
        // caller.
        Assert.Equal(DBNull.Value, Aplicar(rcapr, "Registros", new object[] { 1, "Ana" }, new object[] { 2, "Luis" }));
        int registros;
        object parametros = DBNull.Value;
        // A Count of -1 takes all rows, so both applied rows come back in the order they were
        // inserted.
        var filas = (object[])rcapr.AS_GetRecords("Registros", -1, out registros, 0, null, ref parametros, ref propietario);
        Assert.Equal(2, registros);
        Assert.Equal(new object[] { 2, "Luis" }, filas[1]);
        parametros = new object[] { "x" };
        // A Count of 1 takes only the first row; afterwards Params is expected to come back as an
        // empty string, though the server never assigns it.
        rcapr.AS_GetRecords("Registros", 1, out registros, 0, "", ref parametros, ref propietario);
        Assert.Equal(1, registros);
        Assert.Equal("", parametros);
    }

    [Fact]
    public void AS_RowRequest_DevuelveLaFila()
    {
        var rcapr = Conectar();
        Aplicar(rcapr, "Filas", new object[] { 7, "Eva" });
        // The server compares the first column of each row with Row[0], here 7.
        Assert.Equal(new object[] { 7, "Eva" }, rcapr.AS_RowRequest("Filas", new object[] { 7 }, 0, ref propietario));
    }

    [Fact]
    public void AS_Execute_EntregaLosParametrosQueAS_GetParamsLee()
    {
        var rcapr = Conectar();
        object parametros = new object[] { "p1", 5 };
        // The server stores Params under the provider name, and AS_GetParams reads it back from
        // that shared dictionary.
        rcapr.AS_Execute("Parametros", "", ref parametros, ref propietario);
        Assert.Equal(new object[] { "p1", 5 }, rcapr.AS_GetParams("Parametros", ref propietario));
    }

    [Fact]
    public void AS_DataRequest_EnviaDBNullComoCadenaVacia()
    {
        // The server returns the provider name followed by the elements of Data, so this result
        // means DBNull.Value reached it as one empty string.
        Assert.Equal(new object[] { "Datos", "" }, Conectar().AS_DataRequest("Datos", DBNull.Value));
    }

    [Fact]
    public void Generic_DevuelveUsuarioEmpresaAsignadaYDatos()
    {
        var rcapr = Conectar();
        rcapr.AsignaEmpresa(new object[] { "01" });
        object salida;
        // The server answers with the user, the company and then the input's elements, so
        // DBNull.Value is again expected to arrive as one empty string.
        Assert.Equal(0, rcapr.Generic(DBNull.Value, out salida));
        Assert.Equal(new object[] { "ana", "01", "" }, salida);
    }

    [Fact]
    public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
    {
        // The server runs in this process and returns DateTime.Now, so a minute on either side
        // covers the round trip.
        Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_RegistraLaSalidaEnElServidor()
    {
        var consola = Console.Out;
        var salida = new StringWriter();
        // The server writes to the console of this same process, so redirecting Console.Out
        // captures its line; finally restores the writer even if the call throws.
        Console.SetOut(salida);
        try
        {
            Conectar().ActualizarSalidas("NOM01");
        }
        finally
        {
            Console.SetOut(consola);
        }
        Assert.Contains("NOM01", salida.ToString());
    }

    [Fact]
    public void BuscarPathProgramaArreglo_DevuelveLasRutas()
    {
        object rutas;
        Conectar().BuscarPathProgramaArreglo(new object[] { "NOM01" }, "/p", "A", "ana", out rutas);
        // The server appends .exe, a space and the params to each program code.
        Assert.Equal(new object[] { "NOM01.exe /p" }, rutas);
    }

    [Fact]
    public void GenerarRMT_DevuelveLaCantidad()
    {
        // The server returns the number of elements it received.
        Assert.Equal(2, Conectar().GenerarRMT(new object[] { "a", "b" }));
    }

    [Fact]
    public void EjecutarSQL_DevuelveResultadoDatosYError()
    {
        var rcapr = Conectar();
        object salida;
        string error;
        Assert.Equal(0, rcapr.EjecutarSQL(new object[] { "SELECT 1", 5 }, out salida, out error));
        Assert.Equal(new object[] { "SELECT 1", 5 }, salida);
        // An empty first element makes the server return 1 with the text Sentencia SQL vacía.
        Assert.Equal(1, rcapr.EjecutarSQL(new object[] { "" }, out salida, out error));
        Assert.NotEmpty(error);
    }

    [Fact]
    public void SesionPerdida_LasLlamadasQueReintentanReconectanYVuelvenAEntrar()
    {
        var rcapr = Conectar();
        Aplicar(rcapr, "Sesion", new object[] { 1, "Ana" });
        int registros;
        object parametros = DBNull.Value, salida;
        string error;
        // Each Reiniciar drops the session just before a different call, so each retrying member
        // meets a connection that has not logged in, where the server faults with La sesión no ha
        // iniciado sesión.
        servidor.Reiniciar();
        rcapr.AS_GetRecords("Sesion", -1, out registros, 0, null, ref parametros, ref propietario);
        // Only the row applied before the first restart exists at this point; the static table
        // survived the restart.
        Assert.Equal(1, registros);
        servidor.Reiniciar();
        Assert.Equal(DBNull.Value, Aplicar(rcapr, "Sesion", new object[] { 2, "Luis" }));
        servidor.Reiniciar();
        Assert.Equal(0, rcapr.EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
        servidor.Reiniciar();
        Assert.Contains("Sesion", (object[])rcapr.AS_GetProviderNames());
        servidor.Reiniciar();
        Assert.Equal(new object[] { 1, "Ana" }, rcapr.AS_RowRequest("Sesion", new object[] { 1 }, 0, ref propietario));
        servidor.Reiniciar();
        // Nothing was ever executed for Sesion, so the server finds no parameters and null is
        // expected.
        Assert.Null(rcapr.AS_GetParams("Sesion", ref propietario));
        servidor.Reiniciar();
        Assert.Equal(new object[] { "Sesion", "" }, rcapr.AS_DataRequest("Sesion", DBNull.Value));
    }

    [Fact]
    public void SesionPerdida_UnLoginRechazadoAlReconectarLlegaComoCOMException()
    {
        // The login fails on the empty password; after the restart, the reconnect is expected to
        // send the same credentials and report the server's rejection text as a COMException.
        var rcapr = Conectar("");
        servidor.Reiniciar();
        Assert.Contains("vacíos", Assert.Throws<COMException>(() => rcapr.AS_GetProviderNames()).Message);
    }

    [Fact]
    public void ServidorCaido_LasLlamadasQueNoReintentanDanElMensajeDeInactividad()
    {
        var rcapr = Conectar();
        // The host stays closed until finally reopens it on the same port and stores it in Host,
        // so later tests sharing the fixture have a server again.
        servidor.Host.Close();
        try
        {
            object salida;
            Assert.Contains("tiempo de inactividad", Assert.Throws<COMException>(() => rcapr.Generic(DBNull.Value, out salida)).Message);
            Assert.Contains("tiempo de inactividad", Assert.Throws<COMException>(() => rcapr.BuscarFechaServidor()).Message);
        }
        finally
        {
            servidor.Host = AppServer.Program.Abrir(servidor.Puerto);
        }
    }

    [Fact]
    public void FallaDelServidor_LlegaComoCOMExceptionConSuTexto()
    {
        int registros;
        object parametros = DBNull.Value;
        // The server faults with Proveedor desconocido: NoExiste for a provider with no table; the
        // test expects that text inside a COMException.
        Assert.Contains("NoExiste", Assert.Throws<COMException>(() => Conectar().AS_GetRecords("NoExiste", -1, out registros, 0, null, ref parametros, ref propietario)).Message);
    }

    [Fact]
    public void Dispose_CierraElCanal()
    {
        var rcapr = Conectar();
        rcapr.Dispose();
        // After Dispose, even a call that needs no login is expected to fail.
        Assert.Throws<COMException>(() => rcapr.BuscarFechaServidor());
    }
}
