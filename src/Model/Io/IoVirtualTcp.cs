/*
 * Virtual device whose replies come as TCP frames, built by MessageVirtualTcp over the shared map.
 */
using System.Collections.Generic;

namespace Communicator.Model.Io
{
    public class IoVirtualTcp : IoVirtual
    {
        public IoVirtualTcp()
        {
        }

        public override IMessageVirtual MakeMessage(Dictionary<int, ushort> map)
        {
            return new MessageVirtualTcp(map);
        }
    }
}
