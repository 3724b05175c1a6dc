/*
 * Virtual device whose replies come as RTU frames, built by MessageVirtualRtu over the shared map.
 */
using System.Collections.Generic;

namespace Communicator.Model.Io
{
    public class IoVirtualRtu : IoVirtual
    {
        public IoVirtualRtu()
        {
        }

        public override IMessageVirtual MakeMessage(Dictionary<int, ushort> map)
        {
            return new MessageVirtualRtu(map);
        }
    }
}
