/*
 * Keeps running byte counters and an accumulated connection time for one network interface,
 * folding in raw counter readings that may restart from zero. Each counter pairs a running total
 * with an offset holding the last raw reading. getDeltaSent, getDeltaReceived and getDeltaTraffic
 * all route through getDelta, and reset seeds the offsets so counting starts from a given reading.
 * Connection time is built by polling getConnectionDuration, which uses the start and measure-end
 * markers to add each finished connection into the stored total. The public properties expose all
 * this state so TrafficHistory can write the object to XML and read it back.
 */
using System;
using System.Xml.Serialization;

namespace PPC_InterfaceMonitor
{
    [Serializable]
    public class Interface
    {
        private string _interfaceName = "";
        private Int64 _sent = 0;
        /// <summary>
        /// Last raw counter reading seen for sent bytes; getDelta subtracts it from the next
        /// reading so only the increase is added to _sent.
        /// </summary>
        private Int64 _sentOffset = 0;
        private Int64 _received = 0;
        private Int64 _receivedOffset = 0;
        private Int64 _traffic = 0;
        private Int64 _trafficOffset = 0;
        /// <summary>
        /// Sum of all finished connection periods; the period still in progress is added only to
        /// the value getConnectionDuration returns.
        /// </summary>
        private TimeSpan _connectionDuration = TimeSpan.Zero;
        /// <summary>
        /// MinValue in this and the next field means no connection is being measured.
        /// </summary>
        private DateTime _lastConnectionStart = DateTime.MinValue;
        private DateTime _connectionMeassureEnd = DateTime.MinValue;

        public Interface() { }
        public Interface(String name)
        {
            _interfaceName = name;
        }

        /// <summary>
        /// The interface's name. e.g. GSM or Wifi8190
        /// </summary>       
        public String InterfaceName
        {
            get
            {
                return _interfaceName;
            }
            set
            {
                _interfaceName = value;
            }
        }
        public Int64 Sent
        {
            get
            {
                return _sent;
            }
            set
            {
                _sent = value;
            }
        }
        public Int64 SentOffset
        {
            get
            {
                return _sentOffset;
            }
            set
            {
                _sentOffset = value;
            }
        }

        public Int64 Received
        {
            get
            {
                return _received;
            }
            set
            {
                _received = value;
            }
        }
        public Int64 ReceivedOffset
        {
            get
            {
                return _receivedOffset;
            }
            set
            {
                _receivedOffset = value;
            }
        }

        public Int64 Traffic
        {
            get
            {
                return _traffic;
            }
            set
            {
                _traffic = value;
            }
        }
        public Int64 TrafficOffset
        {
            get
            {
                return _trafficOffset;
            }
            set
            {
                _trafficOffset = value;
            }
        }
        
        /// <summary>
        /// Exposed in whole seconds, truncated, so the XML stores a plain number; the setter
        /// converts back at 10,000,000 ticks per second, e.g. 90 becomes 900,000,000 ticks, which
        /// is 90 seconds. Sub-second parts are lost on each round trip.
        /// </summary>
        public Int64 ConnectionDuration
        {
            get
            {
                return (Int64)_connectionDuration.TotalSeconds;
            }
            set
            {
                _connectionDuration = new TimeSpan(value * 10000000);
            }
        }
        
        public DateTime LastConnectionStart
        {
            set
            {
                _lastConnectionStart = value;
            }
            get
            {
                return _lastConnectionStart;
            }
        }

        public DateTime ConnectionMeassureEnd
        {
            set
            {
                _connectionMeassureEnd = value;
            }
            get
            {
                return _connectionMeassureEnd;
            }
        }

        /// <summary>
        /// reset the data to default.
        /// </summary>
        public void reset(Int64 sentOffset, Int64 receivedOffset, Int64 trafficOffset)
        {
            // Totals restart at zero while the offsets take the caller's current raw readings, so
            // the next getDelta call counts only what arrives after this point.
            _sent = 0;
            _sentOffset = sentOffset;
            _received = 0;
            _receivedOffset = receivedOffset;
            _traffic = 0;
            _trafficOffset = trafficOffset;
        }

        /// <summary>
        /// Adds the growth of a raw counter to a running total, stores the reading as the new
        /// offset and returns the total. E.g. data 100, offset 500 and newData 700 give 300 and
        /// offset 700.
        /// </summary>
        public Int64 getDelta(ref Int64 data, ref Int64 offset, Int64 newData)
        {
            if ( offset <= newData ) 
            {
                data = data + newData - offset;
                offset = newData;
                return data;
            }
            // A reading below the offset means the raw counter started over, so the whole new
            // reading counts as growth: data 300, offset 700 and newData 50 give 350 and offset
            // 50.
            data = data + newData;
            offset = newData;
            return data;
        }

        public Int64 getDeltaTraffic(Int64 traffic)
        {
            return getDelta(ref _traffic, ref _trafficOffset, traffic);
        }
        public Int64 getDeltaSent(Int64 sent)
        {
            return getDelta(ref _sent, ref _sentOffset, sent);
        }
        public Int64 getDeltaReceived(Int64 received)
        {
            return getDelta(ref _received, ref _receivedOffset, received);	
        }

        /// <summary>
        /// Calculates the duration from the last connection time. should be called as often as possible.
        /// </summary>
        /// <param name="lastConnectionTime">the last connection time. It doesn't have to be the time of the begin of the connection.</param>
        /// <returns>the whole connection duration.</returns>
        public TimeSpan getConnectionDuration(DateTime lastConnectionTime)
        {
            if (!lastConnectionTime.Equals(DateTime.MinValue))      // there is a connection
            {
                if (_lastConnectionStart.Equals(DateTime.MinValue)) //if there is no connectionstart, it is set to the lastConntime
                {
                    _lastConnectionStart = lastConnectionTime;
                }
                // A changed connection time while a measurement is open means a new connection:
                // the old period, from start to the last measure end, is added to the total and
                // measuring restarts at the new time.
                if (!_connectionMeassureEnd.Equals(DateTime.MinValue) // the meassure can only end in this part of the loop
                    && _lastConnectionStart.CompareTo(lastConnectionTime) != 0) // a new connection?
                {
                    _connectionDuration = _connectionDuration.Add(_connectionMeassureEnd.Subtract(_lastConnectionStart));
                    //duration abspeichen
                    _lastConnectionStart = lastConnectionTime;
                }
                // Each poll during a connection moves the end marker to now, so a dropped
                // connection is counted up to the last poll that still saw it.
                _connectionMeassureEnd = DateTime.Now;
            }
            else   // no connection
            {
                if (!_lastConnectionStart.Equals(DateTime.MinValue) && !_connectionMeassureEnd.Equals(DateTime.MinValue)) // in the first call need to do nothing
                {
                    _connectionDuration = _connectionDuration.Add(_connectionMeassureEnd.Subtract(_lastConnectionStart));
                    //duration bis zum letzten Aufruf from last connection start
                    _lastConnectionStart = DateTime.MinValue;
                    _connectionMeassureEnd = DateTime.MinValue;
                }
            }          
            // After a disconnect both markers are MinValue, their difference is zero and only the
            // stored total is returned; during a connection with a total of 10 min and a start 5
            // min before the last poll, the result is 15 min.
            return _connectionDuration.Add(_connectionMeassureEnd.Subtract(_lastConnectionStart));
        }

        /// <summary>
        /// Resets the connection duration.
        /// </summary>
        /// <param name="lastConnectionTime">the last connection time, if there is a connection.</param>
        public void resetConnectionDuration(DateTime lastConnectionTime) {
            // Clears the total and both markers, so the next getConnectionDuration call with a
            // connection time starts a fresh period at that time.
            _connectionDuration = TimeSpan.Zero;
            _lastConnectionStart = DateTime.MinValue;           
            _connectionMeassureEnd = DateTime.MinValue;
        }
    }
}
