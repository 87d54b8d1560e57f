// Works around Mono's WCF client, which reports a connection that the server closed as a
// TimeoutException long before the operation's time is up, and a write to it as an IOException;
// .NET reports both as a CommunicationException, and KSlRcapr reconnects on that.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
namespace KactusDiscovery
{
    class CanalMono<T> : RealProxy, IRemotingTypeInfo
    {
        readonly object canal;

        public CanalMono(object canal) : base(typeof(T))
        {
            this.canal = canal;
        }

        public string TypeName { get; set; }

        public bool CanCastTo(Type tipo, object o)
        {
            return tipo.IsInstanceOfType(canal);
        }

        public override IMessage Invoke(IMessage mensaje)
        {
            var llamada = (IMethodCallMessage)mensaje;
            object[] argumentos = llamada.Args;
            DateTime inicio = DateTime.Now;
            try
            {
                object r = llamada.MethodBase.Invoke(canal, argumentos);
                return new ReturnMessage(r, argumentos, argumentos.Length, llamada.LogicalCallContext, llamada);
            }
            catch (TargetInvocationException e)
            {
                Exception error = e.InnerException;
                if (error is IOException || (error is TimeoutException && DateTime.Now - inicio < ((IContextChannel)canal).OperationTimeout))
                {
                    error = new CommunicationException(error.Message, error);
                }
                return new ReturnMessage(error, llamada);
            }
        }
    }
}
