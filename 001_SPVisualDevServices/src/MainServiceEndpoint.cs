using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml;

namespace SPVisualDev.Services
{
    /// <summary>
    /// The binding of IMainService, used alike by the service's host and by its clients: HTTP with
    /// streamed transfer for the Stream operations, and the explorer node types of the contract
    /// given to every serializer (Mono ignores ServiceKnownType on synchronous operations).
    /// </summary>
    public static class MainServiceEndpoint
    {
        public static Binding CreateBinding()
        {
            BasicHttpBinding binding = new BasicHttpBinding();
            binding.TransferMode = TransferMode.Streamed;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            return binding;
        }

        public static void UseKnownTypes(ServiceEndpoint endpoint)
        {
            List<Type> known = typeof(IMainService).GetMethods()
                .SelectMany(m => m.GetCustomAttributes(typeof(ServiceKnownTypeAttribute), false))
                .Select(a => ((ServiceKnownTypeAttribute)a).Type).Distinct().ToList();
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializerBehavior(operation, known));
            }
        }

        class KnownTypesSerializerBehavior : DataContractSerializerOperationBehavior
        {
            readonly List<Type> m_known;

            public KnownTypesSerializerBehavior(OperationDescription operation, List<Type> known) : base(operation)
            {
                m_known = known;
            }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                return new DataContractSerializer(type, name, ns, knownTypes.Concat(m_known));
            }
        }
    }
}
