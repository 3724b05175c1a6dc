/*
 * Checks ParameterNova's rule for accepting a status change, its busy flag acting as a
 * test-and-set, and when its enable observers are told about connection and slave ID changes.
 */
using System.Collections.Generic;
using Communicator.Model;
using Communicator.Parameter;
using Xunit;

namespace Communicator.Tests
{
    public class ParameterTests
    {
        [Fact]
        public void FromNoneOnlyBusyOrStopIsAccepted()
        {
            var param = new ParameterNova();
            var seen = new List<Status>();
            param.AddStatusObserver((s, status) => seen.Add(status));

            // From NONE, CONNECTED is refused: the status stays NONE and the observer hears
            // nothing.
            param.Status = Status.CONNECTED;
            Assert.Equal(Status.NONE, param.Status);
            param.Status = Status.STOP;
            param.Status = Status.CONNECTED;

            Assert.Equal(new[] { Status.STOP, Status.CONNECTED }, seen.ToArray());
        }

        [Fact]
        public void SetBusyTwiceGivesFalseTheSecondTime()
        {
            var param = new ParameterNova();
            Assert.True(param.SetBusy());
            Assert.True(param.IsBusy());
            // A second SetBusy while busy returns false, so only the first caller gets true.
            Assert.False(param.SetBusy());
        }

        [Fact]
        public void ConnectionAndSlaveIdReachTheEnableObserversAndGateReading()
        {
            var param = new ParameterNova();
            var seen = new List<string>();
            param.AddEnableObserver((s, connected, slaveId) => seen.Add(connected + "/" + slaveId));

            param.Connected = true;
            // With SlaveId still 0, reading stays disabled even though the connection is up.
            Assert.False(param.ReadIsEnable);
            param.SlaveId = 3;
            Assert.True(param.ReadIsEnable);
            // Setting the same SlaveId again raises no notification, which is why the expected
            // list has three entries.
            param.SlaveId = 3;
            param.Connected = false;
            Assert.False(param.ReadIsEnable);

            Assert.Equal(new[] { "True/0", "True/3", "False/3" }, seen.ToArray());
        }
    }
}
