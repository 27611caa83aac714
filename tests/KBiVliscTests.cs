/*
 * Checks each KBiVlisc call against AppServerService hosted in this process, whose answers echo
 * what arrived, so every assertion shows what the client passed on and how it turned the reply or
 * fault into a COM result. xUnit builds a new instance for each test, so each test gets its own
 * port, host and client, and Dispose aborts that host. Most tests first log in as ana with company
 * ACME, because the service faults on any call except ProgramLogin and BuscarFechaServidor from a
 * session with no user. The connection tests reopen the host on the same port while the client
 * keeps its old channel.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using KBiVliscBD;
using Xunit;

// Each test drives a real KBiVlisc against the stand-in server's service, hosted here on a free
// loopback port; restarting that host is how a lost connection shows under Mono.
public class KBiVliscTests : IDisposable
{
    /// <summary>
    /// Kept for the whole test so RestartServer can reopen the service at the address the client
    /// already points to.
    /// </summary>
    private readonly string port;
    /// <summary>
    /// Not readonly, because RestartServer replaces it.
    /// </summary>
    private ServiceHost host;
    private readonly KBiVlisc client = new KBiVlisc();

    public KBiVliscTests()
    {
        // Binding to port 0 lets the operating system pick a free port; the listener is stopped at
        // once so the service host can open that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        host = AppServerService.Open("127.0.0.1", port);
        client.Set_Appserver("127.0.0.1", port);
    }

    /// <summary>
    /// Abort ends the host at once, instead of waiting on open sessions as Close would.
    /// </summary>
    public void Dispose() => host.Abort();

    /// <summary>
    /// Ignores the login code and outputs; afterwards the session holds user ana and company ACME,
    /// the first two items of every echoed array.
    /// </summary>
    private void Login()
    {
        client.ProgramLogin(new object[] { "ana", "secreto" }, out _, out _);
        client.AsignaEmpresa(new object[] { "ACME" });
    }

    private void RestartServer()
    {
        // Closing drops the service's per-session state, so the client's existing channel no
        // longer reaches the session that held its user.
        host.Close();
        host = AppServerService.Open("127.0.0.1", port);
    }

    // Only the first call on a channel whose server restarted times out, so each case gets a new
    // channel. Under Mono the stand-in serves no new channel while one opened before it is unused.
    private void LoseConnection()
    {
        // Logging in first gives the client a login that a reconnect could send again.
        Login();
        RestartServer();
    }

    [Fact]
    public void SetAppserver_StartsANewSession()
    {
        Login();
        client.Set_Appserver("127.0.0.1", port);
        // Connecting again gives a session with no user, so the service's login fault arrives as
        // the message of a COMException.
        Assert.Contains("Debe ingresar", Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out _)).Message);
    }

    [Fact]
    public void ProgramLogin_ReturnsServerCodeOutputAndError()
    {
        Assert.Equal(2, client.ProgramLogin(new object[] { "ana", "secreto" }, out object data, out _));
        Assert.Equal(new object[] { "ana" }, (object[])data);
        // An empty password gives code 1 and the service's error text through the out parameter,
        // not an exception.
        Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "" }, out _, out string error));
        Assert.Equal("Usuario o clave vacíos", error);
    }

    [Fact]
    public void AsignaEmpresa_SetsSessionCompany()
    {
        Login();
        // The 1 is the length of the array sent; the data is user, company, then the items sent.
        Assert.Equal(1, client.Generic(new object[] { "x" }, out object data));
        Assert.Equal(new object[] { "ana", "ACME", "x" }, (object[])data);
    }

    [Fact]
    public void Generic_SendsDBNullAsEmptyItem()
    {
        Login();
        Assert.Equal(1, client.Generic(DBNull.Value, out object data));
        // The empty last item means DBNull is expected to reach the service as a one-item array
        // holding an empty value.
        Assert.Equal(new object[] { "ana", "ACME", "" }, (object[])data);
    }

    [Fact]
    public void BuscarFechaServidor_ReturnsServerTime()
    {
        // Both processes share the machine clock, so a minute either way allows for call time.
        Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_ReachesServerAndFaultBecomesComException()
    {
        Login();
        client.ActualizarSalidas("PRG01");
        // Required faults on the empty program code, and the fault text must become the exact
        // COMException message.
        Assert.Equal("Programa vacío", Assert.Throws<COMException>(() => client.ActualizarSalidas("")).Message);
    }

    [Fact]
    public void BuscarPathProgramaArreglo_ReturnsServerPaths()
    {
        Login();
        client.BuscarPathProgramaArreglo(new object[] { "PRG01" }, "p", "A", "ana", out object data);
        // Expected order: user, company, the program array's items, then params, user type and
        // user code.
        Assert.Equal(new object[] { "ana", "ACME", "PRG01", "p", "A", "ana" }, (object[])data);
    }

    [Fact]
    public void GenerarRMT_ReturnsServerResult()
    {
        Login();
        // The result is the array's length, 2.
        Assert.Equal(2, client.GenerarRMT(new object[] { "PRG01", "2026" }));
    }

    [Fact]
    public void EjecutarSQL_ReturnsRowsAndError()
    {
        Login();
        Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out object rows, out string error));
        Assert.Equal(new object[] { "ana", "ACME", "SELECT 1" }, (object[])rows);
        Assert.Equal("", error);
    }

    [Fact]
    public void AS_GetRecords_SendsEmptyCommandWrappedParamsAndResetsParams()
    {
        Login();
        object parameters = 5, owner = null;
        var packet = (byte[])client.AS_GetRecords("Clientes", -1, out int recs, 0, null, ref parameters, ref owner);
        Assert.Equal("Clientes||5", Encoding.UTF8.GetString(packet));
        Assert.Equal(1, recs);
        // "Clientes||5" means the null command arrived empty and the 5 arrived wrapped in a
        // one-item array, hence RecsOut 1; the client is expected to leave parameters as an empty
        // string.
        Assert.Equal("", parameters);
    }

    [Fact]
    public void AS_ApplyUpdates_ReturnsNullAnswerAsDBNull()
    {
        Login();
        object owner = null;
        // A byte array delta gives ErrorCount 0 and a null answer from the service, which the
        // client must return as DBNull.Value.
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Clientes", new byte[] { 1 }, 0, out int errors, ref owner));
        Assert.Equal(0, errors);
    }

    [Fact]
    public void AS_DataRequest_SendsDBNullAsEmptyItem()
    {
        Login();
        // The middle 1 is Data.Length, so DBNull again arrives as one empty item.
        Assert.Equal("Clientes|1|", client.AS_DataRequest("Clientes", DBNull.Value));
    }

    [Fact]
    public void AS_GetProviderNames_ListsSessionProviders()
    {
        Login();
        client.AS_DataRequest("Clientes", new object[] { "a" });
        client.AS_DataRequest("Pedidos", new object[] { "a" });
        // Provider records each name once, in first-use order, for the session only.
        Assert.Equal("Clientes,Pedidos", client.AS_GetProviderNames());
    }

    [Fact]
    public void AS_GetParams_PassesOwnerData()
    {
        Login();
        object owner = "o";
        Assert.Equal("Clientes|o", client.AS_GetParams("Clientes", ref owner));
    }

    [Fact]
    public void AS_RowRequest_PassesRow()
    {
        Login();
        object owner = null;
        Assert.Equal("Clientes|row|3", client.AS_RowRequest("Clientes", "row", 3, ref owner));
    }

    [Fact]
    public void AS_Execute_ReturnsOwnerData()
    {
        Login();
        object parameters = "p", owner = null;
        client.AS_Execute("Clientes", "DELETE", ref parameters, ref owner);
        // AS_Execute returns nothing; the service's result comes back through the ref OwnerData.
        Assert.Equal("Clientes|DELETE|p", owner);
    }

    [Fact]
    public void RetryingCalls_ReconnectAndReplayLogin()
    {
        LoseConnection();
        Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 1" }, out object rows, out _));
        // The null company shows that only the login is expected to be sent again on the new
        // session, not AsignaEmpresa.
        Assert.Equal(new object[] { "ana", null, "SELECT 1" }, (object[])rows);
        // Each restart leaves the next call on a stale channel, so AS_GetRecords and
        // AS_ApplyUpdates are each checked for recovery too.
        RestartServer();
        object parameters = "x", owner = null;
        Assert.Equal("Clientes|c|x", Encoding.UTF8.GetString((byte[])client.AS_GetRecords("Clientes", -1, out _, 0, "c", ref parameters, ref owner)));
        RestartServer();
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Clientes", new byte[] { 1 }, 0, out _, ref owner));
    }

    [Fact]
    public void Reconnect_RaisesRefusedReplayedLogin()
    {
        // The stored login is the refused one, so after the restart the replayed login fails and
        // its error text becomes the COMException thrown by EjecutarSQL.
        client.ProgramLogin(new object[] { "ana", "" }, out _, out _);
        RestartServer();
        Assert.Equal("Usuario o clave vacíos", Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "SELECT 1" }, out _, out _)).Message);
    }

    [Fact]
    public void LostConnection_NonRetryingCallsReportInactivityAndLoginAnswersZero()
    {
        LoseConnection();
        // Generic does not reconnect; the timeout's text arrives inside a COMException.
        Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => client.Generic(DBNull.Value, out _)).Message);
        // A fresh channel for each case, as LoseConnection's comment requires.
        client.Set_Appserver("127.0.0.1", port);
        LoseConnection();
        Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => client.BuscarFechaServidor()).Message);
        client.Set_Appserver("127.0.0.1", port);
        LoseConnection();
        // ProgramLogin reports the lost connection through its return value, out data 0 and a
        // non-empty error, rather than throwing.
        Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "secreto" }, out object data, out string error));
        Assert.Equal(0, data);
        Assert.False(string.IsNullOrEmpty(error));
    }

    [Fact]
    public void WrongArgumentType_CastOutsideTryIsRaisedInsideTryIsWrapped()
    {
        Login();
        // The same wrong argument surfaces unwrapped from AS_DataRequest but as a COMException
        // naming the cast exception from BuscarPathProgramaArreglo.
        Assert.Throws<InvalidCastException>(() => client.AS_DataRequest("Clientes", 5));
        Assert.Contains("System.InvalidCastException", Assert.Throws<COMException>(() => client.BuscarPathProgramaArreglo(5, "", "", "", out _)).Message);
    }

    [Fact]
    public void Dispose_ClosesTheChannel()
    {
        // Disposing a client that never connected must not throw.
        new KBiVlisc().Dispose();
        Login();
        client.Dispose();
        // BuscarFechaServidor needs no login, so the failure can only come from the closed
        // channel.
        Assert.Throws<COMException>(() => client.BuscarFechaServidor());
    }
}
