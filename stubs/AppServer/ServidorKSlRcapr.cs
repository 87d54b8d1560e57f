// Stand-in for the application server's service: each answer is computed from the call's input.
// Providers are tables in memory shared by all sessions; the login, user and company are the session's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KSlRcaprBD.ServiceReference;
namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ServidorKSlRcapr : IKSlRcaprWCF
    {
        static readonly Dictionary<string, List<object[]>> tablas = new Dictionary<string, List<object[]>>();
        static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();
        static int sesiones;
        string usuario;
        object empresa;

        void Validar()
        {
            if (usuario == null)
            {
                throw new FaultException("La sesión no ha iniciado sesión");
            }
        }

        List<object[]> Tabla(string ProviderName)
        {
            Validar();
            List<object[]> tabla;
            if (!tablas.TryGetValue(ProviderName, out tabla))
            {
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            }
            return tabla;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Validar();
            lock (tablas)
            {
                if (!tablas.ContainsKey(ProviderName))
                {
                    tablas[ProviderName] = new List<object[]>();
                }
                tablas[ProviderName].AddRange(((object[])Delta).Cast<object[]>());
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (tablas)
            {
                var filas = Tabla(ProviderName);
                object[] r = filas.Take(Count < 0 ? filas.Count : Count).ToArray<object>();
                RecsOut = r.Length;
                return r;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Validar();
            return new object[] { ProviderName }.Concat(Data).ToArray();
        }

        public object AS_GetProviderNames()
        {
            Validar();
            lock (tablas)
            {
                return tablas.Keys.ToArray<object>();
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Validar();
            lock (tablas)
            {
                object p;
                parametros.TryGetValue(ProviderName, out p);
                return p;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (tablas)
            {
                return Tabla(ProviderName).FirstOrDefault(f => Equals(f[0], ((object[])Row)[0]));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Validar();
            lock (tablas)
            {
                parametros[ProviderName] = Params;
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario, Interlocked.Increment(ref sesiones) };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Validar();
            Console.WriteLine("Salida del programa " + pStCodProg + " del usuario " + usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Validar();
            Console.WriteLine("RMT: " + string.Join(", ", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Validar();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Validar();
            pDataOUT = null;
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
