// Stand-in for the application server that KBiVlisc reaches through IKBiVliscWCF. It has no
// database: each answer is made from what the call sent and from the session's user, company
// and providers, so a caller can see what the library passed on.
// Start: mono AppServer.exe HOST PORT; it serves until its standard input ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KBiVliscBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKBiVliscWCF
    {
        private string user;
        private string company;
        private readonly List<string> providers = new List<string>();

        static void Main(string[] args)
        {
            using (var host = Open(args[0], args[1]))
            {
                Console.WriteLine("Listening on " + host.BaseAddresses[0]);
                while (Console.ReadLine() != null) { }
            }
        }

        public static ServiceHost Open(string host, string port)
        {
            var serviceHost = new ServiceHost(typeof(AppServerService), new Uri("net.tcp://" + host + ":" + port + "/"));
            serviceHost.AddServiceEndpoint(typeof(IKBiVliscWCF), new NetTcpBinding(SecurityMode.None), "");
            serviceHost.Open();
            return serviceHost;
        }

        private void Serve(string call, params object[] args)
        {
            Console.WriteLine(call + "(" + Show(args) + ")");
            if (user == null && call != "ProgramLogin" && call != "BuscarFechaServidor")
                throw new FaultException("Debe ingresar antes de llamar " + call);
        }

        private static string Show(object value)
        {
            if (value is object[] items)
                return string.Join(", ", items.Select(Show));
            return value is byte[] bytes ? Encoding.UTF8.GetString(bytes) : Convert.ToString(value);
        }

        private static string Required(string value, string what)
        {
            if (string.IsNullOrEmpty(value))
                throw new FaultException(what + " vacío");
            return value;
        }

        private string Provider(string name)
        {
            if (!providers.Contains(Required(name, "Proveedor")))
                providers.Add(name);
            return name;
        }

        private object[] Echo(params object[] items) => new object[] { user, company }.Concat(items).ToArray();

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Serve("ProgramLogin", pDataIN);
            pDataOUT = null;
            pStError = null;
            if (pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            user = (string)pDataIN[0];
            pDataOUT = new object[] { user };
            return 2;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Serve("AsignaEmpresa", pDataIN);
            company = Required(pDataIN[0] as string, "Empresa");
        }

        public DateTime BuscarFechaServidor()
        {
            Serve("BuscarFechaServidor");
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Serve("Generic", pDataIN);
            pDataOUT = Echo(pDataIN);
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Serve("ActualizarSalidas", pStCodProg);
            Required(pStCodProg, "Programa");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Serve("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            Required(pArrPrograma[0] as string, "Programa");
            pDataOUT = Echo(pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray());
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Serve("GenerarRMT", pDataIN);
            Required(pDataIN[0] as string, "Programa");
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Serve("EjecutarSQL", pDataIN);
            Required(pDataIN[0] as string, "SQL");
            pDataOUT = Echo(pDataIN);
            pStError = "";
            return pDataIN.Length;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Serve("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return Encoding.UTF8.GetBytes(Provider(ProviderName) + "|" + CommandText + "|" + Show(Params));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Serve("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Provider(ProviderName);
            ErrorCount = Delta is byte[] ? 0 : 1;
            return ErrorCount == 0 ? null : Delta;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Serve("AS_DataRequest", ProviderName, Data);
            return Provider(ProviderName) + "|" + Data.Length + "|" + Show(Data);
        }

        public object AS_GetProviderNames()
        {
            Serve("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Serve("AS_GetParams", ProviderName, OwnerData);
            return Provider(ProviderName) + "|" + Show(OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Serve("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Provider(ProviderName) + "|" + Show(Row) + "|" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Serve("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = Provider(ProviderName) + "|" + Required(CommandText, "Comando") + "|" + Show(Params);
        }
    }
}
