/*
 * Samples the cumulative byte counters of one network interface and draws them as a scrolling line
 * graph of per-sample received, sent and total traffic in bits. Each updateGraph call runs
 * updateTrafficValues, which advances a ring-buffer slot, stores the difference from the previous
 * counter reading, and keeps running maxima. It then either shifts the bitmap left by jarX pixels
 * and draws only the newest segment, or rebuilds the whole image when the vertical scale (bits per
 * pixel) must change or a repaint was requested. Session totals, the usage percentage and the
 * session connection time come from the same buffers and a stored baseline. initTrafficGraph sizes
 * every buffer and bitmap, and the constructors call it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using PPC_SysInfo;

namespace PPC_InterfaceMonitor {
    public class TrafficGraph : InterfaceInfo {
        /// <summary>
        /// Compared case-insensitively with the interface name in updateStatus, where the Bluetooth
        /// hardware status also counts as active.
        /// </summary>
        private static String BLUETOOTH = "Bluetooth device";
        /// <summary>
        /// Grid spacing is x / 20 pixels, e.g. 10 pixels for a 200-pixel-wide graph.
        /// </summary>
        private const Int32 gridPitchFactor = 20;

        /// <summary>
        /// Values index colors; the first three also match the columns of dTraffic, oldTraffic and
        /// trafficGroups (0 received, 1 sent, 2 total).
        /// </summary>
        public enum graphObject {
            receivedTraffic,
            sentTraffic,
            completeTraffic,
            background,
            grid
        }

        /// <summary>
        /// Values below 10 index specialTraffic directly, 10 to 12 hold the session baselines in
        /// specialTraffic, and 100 and up are worked out on request in getBits.
        /// </summary>
        public enum specTraffic {
            minSent, minReceived, minComplete,
            averageSent, averageReceived, averageComplete,
            maxSent, maxReceived, maxComplete,
            completeSent = 10, completeReceived, completeTraffic,
            currentSent = 100, currentReceived, currentComplete,
            interfaceSent, interfaceReceived, interfaceTraffic
        }
        /// <summary>
        /// Length of specialTraffic; getBits reads the slots below 20 - 10 = 10 directly.
        /// </summary>
        private Int32 sTrafficCount = 20;

        private Graphics objGraph;
        private Bitmap bitGraphClip, bitBackgroundGrid;

        private Color[] colors;
        /// <summary>
        /// jarY is bits per pixel vertically, jarX is pixels per sample horizontally, and x and y
        /// are the graph width and height in pixels.
        /// </summary>
        private Int32 jarY, jarX, x, y, backPosCounter;
        private Int32 interfaceIndex, valueCount, currentIndex;
        private String interfaceName;
        /// <summary>
        /// Ring buffer of per-sample deltas in bits, [valueCount, 3]; currentIndex is the newest
        /// slot and currentIndex + 1 (wrapping) the oldest.
        /// </summary>
        private Int64[,] dTraffic;
        /// <summary>
        /// Last cumulative counter readings in bits, used as the base for the next delta.
        /// </summary>
        private Int64[] oldTraffic;
        /// <summary>
        /// Which of the three columns are drawn.
        /// </summary>
        private Boolean[] trafficGroups;

        private Int64 maxSpeed;
        /// <summary>
        /// Slot that held the largest total when the scale was last set; -1 means none is watched.
        /// </summary>
        private Int32 nextMax = -1;
        private Single maxPercentage;
        private Int64[] specialTraffic;
        /// <summary>
        /// Start of the active stretch being timed; MinValue when none is open.
        /// </summary>
        private DateTime connectionTime = DateTime.MinValue;
        private TimeSpan connectionDuration = TimeSpan.Zero;

        private Boolean graphRepaint, expliziteRepaint, active;

        /// <summary>
        /// No interface: index -1 marks it invalid and updateStatus keeps it inactive.
        /// </summary>
        public TrafficGraph(SizeF dimensions): base() {
            interfaceIndex = -1;
            init( dimensions );
        }

        /// <summary>
        /// Only the index is set, so interfaceName stays null and updateStatus always reports
        /// inactive.
        /// </summary>
        public TrafficGraph(Int32 interfaceIndex, SizeF dimensions): base() {
            this.interfaceIndex = interfaceIndex;
            init( dimensions );
        }

        /// <summary>
        /// The name is resolved to an index first, since init reads the counters of that index.
        /// </summary>
        public TrafficGraph(String interfaceName, SizeF dimensions): base() {
            setInterfaceName( interfaceName );
            init( dimensions );
        }

        private void init(SizeF dimensions) {
            // Scales a base size of 200 by 199 by the display resolution over 96, e.g. 192 gives
            // 400 by 398.
            x = (Int32)(200 * dimensions.Width / 96);
            y = (Int32)(199 * dimensions.Height / 96);

            colors = new Color[5];
            setColor( graphObject.background, Color.Black );
            setColor( graphObject.grid, Color.DarkGreen );
            setColor( graphObject.receivedTraffic, Color.Blue );
            setColor( graphObject.sentTraffic, Color.Red );
            setColor( graphObject.completeTraffic, Color.Lime );
            initTrafficGraph();
        }

        /// <summary>
        /// Draws vertical lines from xStart and horizontal lines from yStart - 1, one pitch apart,
        /// onto the given bitmap and returns it.
        /// </summary>
        private Bitmap drawGrid(ref Bitmap bit, Int32 xStart, Int32 yStart) {
            Int32 pitch = x / gridPitchFactor, i;
            Graphics gr = Graphics.FromImage( bit );
            Pen px = new Pen( colors[(Int32)graphObject.grid] );
            for (i = 0; i < x / pitch + 1; i++) {
                gr.DrawLine( px, xStart + i * pitch, 0, xStart + i * pitch, y );
            }
            for (i = 0; i < y / pitch + 1; i++) {
                gr.DrawLine( px, 0, yStart + i * pitch - 1, x, yStart + i * pitch - 1 );
            }
            px.Dispose();
            gr.Dispose();
            return bit;
        }

        private void setOldTraffic(Int64 receivedTraffic, Int64 sentTraffic) {
            // Cumulative counters are kept in bits so that deltas and totals share one unit.
            oldTraffic[0] = receivedTraffic << 3;  // bytes to bits  --> shl 3
            oldTraffic[1] = sentTraffic << 3;      // bytes to bits
            oldTraffic[2] = oldTraffic[0] + oldTraffic[1];
        }

        private void setDeltaTraffic(Int64 receivedTraffic, Int64 sentTraffic) {
            // Difference of cumulative counters, e.g. 150 bytes now and 800 bits before gives 1200
            // - 800 = 400 bits.
            dTraffic[currentIndex, 0] = (receivedTraffic << 3) - oldTraffic[0];  // bytes to bits  --> shl 3
            dTraffic[currentIndex, 1] = (sentTraffic << 3) - oldTraffic[1];      // bytes to bits
            dTraffic[currentIndex, 2] = dTraffic[currentIndex, 0] + dTraffic[currentIndex, 1];
            checkSpecialTraffic();
        }

        private void checkSpecialTraffic() {
            if (specialTraffic[(Int32)specTraffic.maxReceived] < dTraffic[currentIndex, 0]) {
                specialTraffic[(Int32)specTraffic.maxReceived] = dTraffic[currentIndex, 0];
            }
            if (specialTraffic[(Int32)specTraffic.maxSent] < dTraffic[currentIndex, 1]) {
                specialTraffic[(Int32)specTraffic.maxSent] = dTraffic[currentIndex, 1];
            }
            if (specialTraffic[(Int32)specTraffic.maxComplete] < dTraffic[currentIndex, 2]) {
                specialTraffic[(Int32)specTraffic.maxComplete] = dTraffic[currentIndex, 2];
                // The percentage is recomputed only when a new total maximum is reached, so it
                // holds the peak usage.
                maxPercentage = getPercentage();
            }

            // With integer division, jarY 6 and y 199, a total of 1200 bits maps to 200 pixels and
            // forces a new scale; that slot becomes the watched maximum.
            graphRepaint = y < dTraffic[currentIndex, 2] / jarY;
            if (graphRepaint) {
                nextMax = currentIndex;
            } else {
                // The slot now being overwritten held the old maximum, so the scale may be able to
                // shrink.
                graphRepaint = nextMax == currentIndex;
            }
        }

        /// <summary>
        /// The base class state is refreshed before reading, and the ring index moves before
        /// setDeltaTraffic writes into it.
        /// </summary>
        public void updateTrafficValues() {
            updateTraffic();
            updateConnections();

            updateStatus();
            updateCIndex();

            Int64 cIn = dwInOctets( interfaceIndex ),
                  cOut = dwOutOctets( interfaceIndex );

            // A negative counter reading marks the interface as gone; the last readings are fed
            // back so this sample's delta is 0.
            if (cIn >= 0 && cOut >= 0) {
                maxSpeed = (Int32)dwSpeed( interfaceIndex );
                setDeltaTraffic( cIn, cOut );
                setOldTraffic( cIn, cOut );
            } else {
                interfaceIndex = -1;
                // Shifting right by 3 turns bits back into bytes, e.g. 800 bits gives 100 bytes
                // and a delta of (100 << 3) - 800 = 0.
                Int64 x = oldTraffic[0] >> 3,
                      y = oldTraffic[1] >> 3;
                setDeltaTraffic( x, y );
                setOldTraffic( x, y );
            }
        }

        /// <summary>
        /// Starts from -1 after initTrafficGraph, so the first sample goes into slot 0; it wraps to
        /// 0 after valueCount - 1.
        /// </summary>
        private void updateCIndex() {
            currentIndex++;
            if (valueCount > 0) {
                currentIndex %= valueCount;
            }
        }

        /// <summary>
        /// Copies a jarX-wide slice of the grid strip, starting at jarX * backPosCounter, into the
        /// right edge the scroll has just exposed.
        /// </summary>
        private void completeGrid() {
            // grid parallel verschieben..
            objGraph.DrawImage( bitBackgroundGrid, x - jarX + 1, 0,
                                new Rectangle( jarX * backPosCounter, 0, jarX, y + 1 ), GraphicsUnit.Pixel );
        }

        /// <summary>
        /// With jarX 4 the counter cycles through 5 offsets (0 to 16), so the strip pattern repeats
        /// every 20 scrolled pixels.
        /// </summary>
        private void updateBackPosCounter() {
            backPosCounter++;
            backPosCounter %= (jarX + 1);
        }

        /// <summary>
        /// Needs both a valid index and a name; otherwise the interface counts as inactive.
        /// </summary>
        private void updateStatus() {
            if (interfaceIndex != -1 && !String.IsNullOrEmpty( interfaceName )) {
                // Counts as active when any of these hold: the interface is up, the
                // connection state is Connected, the Bluetooth hardware is up, or a last
                // connection time is known.
                active = dwOperStatus( this.interfaceIndex ) == IF_OPER_STATUS.IF_OPER_STATUS_OPERATIONAL ||
                         dwOperStatus( this.interfaceIndex ) == IF_OPER_STATUS.IF_OPER_STATUS_CONNECTED ||
                         getConnectionState( this.interfaceName ) == Status_Constants.CONNMGR_STATUS_CONNECTED ||
                        (interfaceName.Equals( BLUETOOTH, StringComparison.OrdinalIgnoreCase ) && getBthGetHardwareStatus() == BthStatus.HCI_HARDWARE_RUNNING) ||
                         !getLastConnectionTime.Equals( DateTime.MinValue );
            } else {
                active = false;
            }
        }

        /// <summary>
        /// Same as the ref overload, but the repaint flag is discarded.
        /// </summary>
        public Bitmap updateGraph() {
            Boolean dummyBool = true;
            return updateGraph( ref dummyBool );
        }

        /// <summary>
        /// Takes one sample and returns the graph bitmap; repaint is set true when the whole image
        /// went through the rebuild path and false after a plain scroll.
        /// </summary>
        public Bitmap updateGraph(ref Boolean repaint) {
            updateTrafficValues();
            if (graphRepaint || expliziteRepaint) {// maximum?
                Int64 maxTraffic = 0;
                // Shadows the field; it becomes the field only at the end of this branch.
                Int32 nextMax = 0;
                // find new maximum traffic
                for (Int32 index = 0; index < valueCount; index++) {
                    if (maxTraffic < dTraffic[index, 2]) {
                        maxTraffic = dTraffic[index, 2];
                        nextMax = index;
                    }
                }

                // calculate new maximum y of graph
                Int32 jY = (Int32)Math.Ceiling( (Double)maxTraffic / y );
                if (jY == 0) {
                    jY = 1;
                }
                // The image is rebuilt only when the scale differs or a repaint was asked for.
                if (jY != jarY || expliziteRepaint) {// is really necessary to repaint whole graph?
                    jarY = jY;
                    objGraph.Clear( colors[(Int32)graphObject.background] );
                    bitGraphClip = drawGrid( ref bitGraphClip, 0, -1 );

                    Int32 x = 0;
                    // Index tg picks both the color and the dTraffic column, in the order of
                    // graphObject.
                    for (Int32 tg = 0; tg < trafficGroups.Length; tg++) {
                        if (trafficGroups[tg]) {
                            Pen px = new Pen( colors[tg] );
                            // First part: from the oldest slot, currentIndex + 1, to the last
                            // array slot.
                            for (Int32 index = 0; index < valueCount - currentIndex - 2; index++) {
                                objGraph.DrawLine( px,
                                      index * jarX, y - (Int32)dTraffic[currentIndex + index + 1, tg] / jarY,
                                     (index + 1) * jarX, y - (Int32)dTraffic[currentIndex + index + 2, tg] / jarY
                                     );
                            }

                            x = (valueCount - currentIndex - 2) * jarX;

                            // Segment that joins the last array slot to slot 0 across the wrap.
                            objGraph.DrawLine( px,
                                  x, y - (Int32)dTraffic[valueCount - 1, tg] / jarY,
                                 (x + jarX), y - (Int32)dTraffic[0, tg] / jarY
                                 );

                            x += jarX;

                            // Last part: from slot 0 up to the newest slot at currentIndex, ending
                            // at the right edge. With x 200 and jarX 4 the 51 slots give 50
                            // segments across 200 pixels.
                            for (Int32 index = 0; index < currentIndex; index++) {
                                objGraph.DrawLine( px,
                                       x + index * jarX, y - (Int32)dTraffic[index, tg] / jarY,
                                       x + index * jarX + jarX, y - (Int32)dTraffic[index + 1, tg] / jarY
                                       );
                            }
                            px.Dispose();
                        }
                    }
                    // The grid strip slice starts again from offset 0 after a full redraw.
                    backPosCounter = 0;
                }
                graphRepaint = false;
                expliziteRepaint = false;
                // At 1 bit per pixel the scale cannot shrink, so no slot is watched.
                if (jarY == 1) {
                    this.nextMax = -1;
                } else {
                    this.nextMax = nextMax;
                }
                repaint = true;
            } else {
                // Scrolls the existing image left by one sample width.
                objGraph.DrawImage( bitGraphClip, -jarX, 0 );
                completeGrid();
                updateBackPosCounter();
                for (Int32 i = 0; i < trafficGroups.Length; i++) {
                    if (trafficGroups[i]) {
                        Pen px = new Pen( colors[i] );
                        // The previous sample sits at valueCount - 1 when the ring has just
                        // wrapped to 0.
                        if (currentIndex != 0) {
                            objGraph.DrawLine( px,
                                    x - jarX, y - (Int32)dTraffic[currentIndex - 1, i] / jarY,
                                    x, y - (Int32)dTraffic[currentIndex, i] / jarY
                                    );
                        } else {
                            objGraph.DrawLine( px,
                                        x - jarX, y - (Int32)dTraffic[valueCount - 1, i] / jarY,
                                        x, y - (Int32)dTraffic[0, i] / jarY
                                        );
                        }
                        px.Dispose();
                    }
                }
                repaint = false;
            }
            return bitGraphClip;
        }

        public void initTrafficGraph() {
            // Sets the scale before the buffers are sized, since valueCount and the strip width
            // are derived from jarX here.
            jarY = 1;                   // maps jarY bits to 1 pixel
            jarX = 4;                   // every t_interval milliseconds jarX pixels will be  drawn
            backPosCounter = 0;
            // One pixel larger than x and y, so lines drawn at x and y stay inside the bitmap.
            bitGraphClip = new Bitmap( x + 1, y + 1 );
            // Grid strip drawn from -1 and read in jarX-wide slices by completeGrid.
            bitBackgroundGrid = new Bitmap( 5 * jarX + 1, y + 1 );
            objGraph = Graphics.FromImage( bitGraphClip );
            objGraph.Clear( colors[(Int32)graphObject.background] );
            using (Graphics gr = Graphics.FromImage( bitBackgroundGrid )) gr.Clear( colors[(Int32)graphObject.background] );

            bitGraphClip = drawGrid( ref bitGraphClip, 0, -1 );
            bitBackgroundGrid = drawGrid( ref bitBackgroundGrid, -1, -1 );
            currentIndex = -1;
            // One slot per sample that fits the width plus one, e.g. 200 / 4 + 1 = 51.
            valueCount = (x / jarX) + 1;
            trafficGroups = new Boolean[3] { true, true, true };
            dTraffic = new Int64[valueCount, trafficGroups.Length];
            oldTraffic = new Int64[trafficGroups.Length];
            specialTraffic = new Int64[sTrafficCount];

            update();
            // Seeds the base so the first delta counts only traffic since this call; it must come
            // before resetSessionTraffic, which copies oldTraffic.
            setOldTraffic( this.dwInOctets( interfaceIndex ), this.dwOutOctets( interfaceIndex ) );

            resetSessionTraffic();
            resetMaxTraffic( true, true, true );
            resetConnectionDuration();

            maxSpeed = 0;
            // Speed is only read for a valid index.
            if (this.interfaceIndex > -1)
                maxSpeed = (Int32)dwSpeed( interfaceIndex );

            maxPercentage = 0;
        }

        #region interface functions
        /// <summary> calculates interface usage in percentage </summary>
        /// <param name="yPixel">height in pixel (max pixels = y-Dimension of graph)</param>
        /// <returns>interface usage in percentage</returns>
        public Single getPercentage(Int32 yPixel) {
            // A speed of 0 or less would make the ratio meaningless, so 0 is returned.
            if (maxSpeed <= 0) {
                return (Single)0.0;
            } else {
                // Pixels times bits per pixel gives bits, e.g. 100 pixels at jarY 6 with speed
                // 10000 gives 6 percent.
                return (Single)(yPixel * jarY * 100) / (Single)maxSpeed;
            }
        }

        /// <summary> gets interface usage in percentage </summary>
        /// <returns>interface usage in percentage</returns>
        public Single getPercentage() {
            if (maxSpeed <= 0) {
                return (Single)0.0;
            } else {
                // Newest total delta against the speed, e.g. 500 bits at speed 10000 gives 5
                // percent.
                return (Single)(dTraffic[currentIndex, 2] * 100) / (Single)maxSpeed;
            }
        }

        /// <summary>assigns new value to specfic graph object</summary>
        /// <param name="gObject">graph object to work with</param>
        /// <param name="color">color to assign</param>
        public void setColor(graphObject gObject, Color color) {
            colors[(Int32)gObject] = color;
        }

        public Int32 getJarY() {
            return jarY;
        }

        public void setJarY(Int32 jarY) {
            this.jarY = jarY;
        }

        public void setJarX(Int32 jarX) {
            this.jarX = jarX;
        }

        public Int32 getJarX() {
            return jarX;
        }

        public Single getMaxPercentage() {
            return maxPercentage;
        }

        public Int64 getCKBits() {
            return dTraffic[currentIndex, 2];
        }

        /// <summary>
        /// Becomes false once a counter read returns a negative value.
        /// </summary>
        public Boolean IsValideInterface {
            get { return interfaceIndex >= 0; }
        }

        public Int64 getBits(specTraffic sTraffic) {
            // Below 10 the enum value is the specialTraffic slot itself.
            if ((Int32)sTraffic < sTrafficCount - 10) {
                return specialTraffic[(int)sTraffic];
            } else {
                switch (sTraffic) {
                    case specTraffic.currentSent:
                        return dTraffic[currentIndex, 1];
                    case specTraffic.currentReceived:
                        return dTraffic[currentIndex, 0];
                    case specTraffic.currentComplete:
                        return (dTraffic[currentIndex, 2]);
                    case specTraffic.completeReceived:
                        // Session totals are the cumulative count minus the baseline stored by
                        // resetSessionTraffic.
                        return (oldTraffic[0] - specialTraffic[(Int32)specTraffic.completeReceived]);
                    case specTraffic.completeSent:
                        return (oldTraffic[1] - specialTraffic[(Int32)specTraffic.completeSent]);
                    case specTraffic.completeTraffic:
                        return (oldTraffic[2] - specialTraffic[(Int32)specTraffic.completeTraffic]);
                    case specTraffic.interfaceReceived:
                        return (oldTraffic[0]);
                    case specTraffic.interfaceSent:
                        return (oldTraffic[1]);
                    case specTraffic.interfaceTraffic:
                        return (oldTraffic[2]);
                    default:
                        // Any value not handled above, including values 10 to 99 not listed, gives
                        // -1.
                        return -1;
                }
            }
        }

        /// <summary>
        /// Stores the current cumulative counts as the baseline, so session totals read 0 until new
        /// traffic arrives.
        /// </summary>
        public void resetSessionTraffic() {
            specialTraffic[(Int32)specTraffic.completeReceived] = oldTraffic[0];
            specialTraffic[(Int32)specTraffic.completeSent] = oldTraffic[1];
            specialTraffic[(Int32)specTraffic.completeTraffic] = oldTraffic[2];
        }

        /// <summary>
        /// Sets the baseline to minus the current session total, e.g. baseline 100 and count 500
        /// give -400; a later count of 600 then reports 1000, which carries the session on when the
        /// counters restart from zero.
        /// </summary>
        public void restoreSessionTraffic() {
            specialTraffic[(Int32)specTraffic.completeReceived] = -getBits( specTraffic.completeReceived );
            specialTraffic[(Int32)specTraffic.completeSent] = -getBits( specTraffic.completeSent );
            specialTraffic[(Int32)specTraffic.completeTraffic] = -getBits( specTraffic.completeTraffic );
        }

        public void resetMaxTraffic(Boolean sent, Boolean received, Boolean complete) {
            // Passing all false resets all three maxima.
            if (!sent && !received && !complete) {
                sent = received = complete = true;
            }
            if (sent) {
                specialTraffic[(Int32)specTraffic.maxSent] = 0;
            }
            if (received) {
                specialTraffic[(Int32)specTraffic.maxReceived] = 0;
            }
            if (complete) {
                specialTraffic[(Int32)specTraffic.maxComplete] = 0;
            }
            maxPercentage = 0;
        }

        public void resetConnectionDuration() {
            connectionDuration = TimeSpan.Zero;
            connectionTime = DateTime.MinValue;
        }

        public Int64 getInterfaceSpeed() {
            return maxSpeed;
        }
        #endregion

        #region user control functions
        /// <summary>
        /// Refreshes the interface list before looking up the name; the name is kept even when no
        /// index is found, and the return value tells whether one was.
        /// </summary>
        public Boolean setInterfaceName(String interfaceName) {
            if (!String.IsNullOrEmpty( interfaceName )) {
                updateInterfaces();
                this.interfaceIndex = getInterfaceIndex( interfaceName );
                this.interfaceName = interfaceName;
                return this.interfaceIndex >= 0;
            } else {
                return false;
            }
        }

        public String getSelectedInterfaceName() {
            return interfaceName;
        }
        public Int32 getSelectedInterfaceIndex() {
            return interfaceIndex;
        }

        /// <summary>
        /// Flags are indexed like dTraffic columns; the change shows after the next full redraw
        /// requested here.
        /// </summary>
        public void setSelectedGraphs(Boolean receivedGraph, Boolean sentGraph, Boolean completeGraph) {
            trafficGroups[0] = receivedGraph;
            trafficGroups[1] = sentGraph;
            trafficGroups[2] = completeGraph;
            repaint();
        }

        public void repaint() {
            expliziteRepaint = true;
        }

        public DateTime getLastConnectionTime {
            get { return base.getLastConnectionTime( interfaceName ); }
        }

        /// <summary>
        /// Time is counted from the first call that sees the interface active to the first call
        /// that sees it inactive, e.g. calls at 0 s (active) and 30 s (inactive) add 30 s.
        /// </summary>
        public TimeSpan getSessionConnectionDuration() {
            if (!active && !connectionTime.Equals( DateTime.MinValue )) {
                connectionDuration += DateTime.Now - connectionTime;
                connectionTime = DateTime.MinValue;
            }
            if (active && connectionTime.Equals( DateTime.MinValue )) {
                connectionTime = DateTime.Now;
            }
            if (connectionTime.Equals( DateTime.MinValue )) {
                return connectionDuration;
            } else {
                // A stretch still open is added up to now without being stored.
                return connectionDuration + (DateTime.Now - connectionTime);
            }
        }

        public Boolean Active { get { return active; } }
        #endregion
    }
}
