/*
 * Declares how a message is filled from a received buffer of a given length and how it tracks
 * status and timing.
 */
using System;

namespace Communicator.Model.Message
{
    public interface IBuildable
    {
        Status Parse(Byte[] adu, UInt16 length);
        void SetStatus(Status status);
        void ResetStatus();
        void SetTime();
        void StartTimer(Int32 timeout);
        void StopTimer();
        void StoreAduBuffer(Byte[] adu, UInt16 length);
    }
}
