/*
 * Plain data holders: typed request and response pairs for the PDU and ADU forms, and the start
 * and end times each message records.
 */
using System;

namespace Communicator.Model.Message
{
    public class Pdu<TRequest,TResponse>
        where TRequest:IRequest
        where TResponse:IResponse
    {
        public TRequest Request{get;set;}
        public TResponse Response{get;set;}
    }

    public class Adu<TRequest,TResponse>
        where TRequest:IRequest
        where TResponse:IResponse
    {
        public TRequest Request{get;set;}
        public TResponse Response{get;set;}
    }

    public class Time
    {
        public DateTime Start{get;set;}
        public DateTime End{get;set;}
    }
}
