/*
 * Defines a duplex WCF contract: clients must supply a callback implementing IReceiveServiceLocal,
 * and they send it start, pulse, command and screen messages. Two delegate types carry a received
 * ClassResolucao screen payload with its origin user id.
 */
using SeeUpServices;
using System;
using System.ServiceModel;

namespace SeeUp
{
    [ServiceContract(CallbackContract = typeof(IReceiveServiceLocal))]
    public interface IServiceLocal
    {
        /// <summary>
        /// One-way: the caller continues once the message is sent, gets no reply, and sees no
        /// exception thrown by the service.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Start(int id);

        [OperationContract(IsOneWay = true)]
        void SendPulsoLocal(int idProcessAtualAtivo);

        [OperationContract(IsOneWay = true)]
        void SendComando(int idUserManager, String nomeUserAdm, int idcadUserDestino, String comando, String valueStr, String valueStrAux, int value2, int value3);

        [OperationContract(IsOneWay = true)]
        void SendScreenRemotoStreamSync(int idcadUserOrigem, ClassResolucao classResolucao);

    }

    public delegate void ReceivedScreenRemotoLocalUac(ClassResolucao classResolucao, int idcadUserOrigem);

    public delegate void ReceivedScreenRemotoManualViewUac(ClassResolucao classResolucao, int idcadUserOrigem);
}
