// Works around Mono's WCF, which ignores [ServiceKnownType] on synchronous operations: every
// operation's serializer is given object[] as a known type. Used by the client and the stand-in server.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
namespace KactusDiscovery
{
    class TiposConocidos : DataContractSerializerOperationBehavior
    {
        TiposConocidos(OperationDescription operacion) : base(operacion) { }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            var tipos = new List<Type>(knownTypes) { typeof(object[]) };
            return base.CreateSerializer(type, name, ns, tipos);
        }

        public static void Aplicar(ContractDescription contrato)
        {
            foreach (var operacion in contrato.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new TiposConocidos(operacion));
            }
        }
    }
}
