/*
 * Declares the communication model: ICom joins the request and reply operations of IModbus with
 * the observer hooks of IObserve. It adds read-only settings for serial and TCP links, and
 * ChangeType to switch between the ComType kinds.
 */
using Communicator.Model.Io;
using Communicator.Model.Message;
using System;
using System.Threading.Tasks;

namespace Communicator.Model
{
    /// <summary>
    /// Each of the three link kinds appears once as is and once with a _VIRTUAL suffix.
    /// </summary>
    public enum ComType
    {
        RTU, TCP, ORG, RTU_VIRTUAL, TCP_VIRTUAL, ORG_VIRTUAL
    }

    public interface ICom : IModbus, IObserve
    {
        String Version { get; }
        ComType Type { get; }
        String ComPort { get; }
        String[] ComPorts { get; }
        ConfigSerial ConfigSerial { get; }
        String IpAddr { get; }
        ConfigTcp ConfigTcp { get; }
        void ChangeType(ComType type);
        /// <summary>
        /// These generic forms take a typed Pdu or Adu whose request and response types must
        /// implement IRequest and IResponse.
        /// </summary>
        Task<IMessage> Send<TRequest, TResponse>(Pdu<TRequest, TResponse> pdu)
            where TRequest : IRequest
            where TResponse : IResponse;
        Task<IMessage> SendAdu<TRequest, TResponse>(Adu<TRequest, TResponse> pdu)
            where TRequest : IRequest
            where TResponse : IResponse;
    }

    public interface IModbus
    {
        Int32 TransactionNum { get; set; }
        Byte SlaveAddr { get; set; }
        Int32 Timeout { get; set; }
        Int32 SendInterval { get; set; }
        Task<Status> Connect(String adr);
        Task<Status> Disconnect();
        Task<IMessage> Send(IRequest req, IResponse res);
        Task<IMessage> SendAdu(IRequest req, IResponse res);
    }

    public interface IObserve
    {
        void AddObserver(EventHandler<IMessage> handler);
        void RemoveObserver(EventHandler<IMessage> handler);
        void SetObserveMode(Boolean observeMode);
        void RegistObserveResponse(IResponse res);
        void ClearObserveResponse();
    }
}
