using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.NetworkInformation;

namespace PPC_SysInfo {
    public class InterfaceInfo {

        /// <summary>
        /// The field order and the fixed array sizes must match the native row. The array size step
        /// in updateTraffic uses the marshaled size of this struct, so any change shifts every row
        /// after the first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MIB_IFROW {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public char[] wszName;
            public uint dwIndex;
            public uint dwType;
            public uint dwMtu;
            public uint dwSpeed;
            public uint dwPhysAddrLen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] bPhysAddr;
            public uint dwAdminStatus;
            public uint dwOperStatus;
            public uint dwLastChange;
            public uint dwInOctets;
            public uint dwInUcastPkts;
            public uint dwInNUcastPkts;
            public uint dwInDiscards;
            public uint dwInErrors;
            public uint dwInUnknownProtos;
            public uint dwOutOctets;
            public uint dwOutUcastPkts;
            public uint dwOutNUcastPkts;
            public uint dwOutDiscards;
            public uint dwOutErrors;
            public uint dwOutQLen;
            public uint dwDescrLen;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] bDescr;
            /// <summary>
            /// Trim removes NULs only at the two ends of the 256-character buffer. A NUL in the
            /// middle stays in the string.
            /// </summary>
            public string WSZName {
                get {
                    string name = new string(wszName);
                    return name.Trim(new char[] { '\0' });
                }
            }
            /// <summary>
            /// Only the first dwPhysAddrLen bytes are used. A length above 8 would make Array.Copy
            /// throw.
            /// </summary>
            public PhysicalAddress BPhysAddr {
                get {
                    byte[] addr = new byte[dwPhysAddrLen];
                    Array.Copy(bPhysAddr, addr, (int)dwPhysAddrLen);
                    return new PhysicalAddress(addr);
                }
            }
            /// <summary>
            /// shitty ascii to unicode conversion
            /// </summary>
            public string BDescr {
                get {
                    string descr = new ASCIIEncoding().GetString(bDescr, 0, bDescr.Length);
                    return descr.Trim(new char[] { '\0' });
                }
            }
        }

        private struct MIB_IFTABLE {
            public uint dwNumEntries;
            public MIB_IFROW[] table;
        }

        public struct _IP_ADAPTER_INDEX_MAP {
            public uint index;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public char[] name;
            /// <summary>
            /// Trims the character[] array to the first occuring '\0' and make a string of it. the extra characters that might
            /// occur with the new char[] initialisation are removed.
            /// </summary>
            public string Name {
                get {
                    int trimTo = Array.IndexOf(name, '\0');

                    if (trimTo >= 0) {
                        return new string(name, 0, trimTo);
                    }
                    return new string(name);
                }
            }
        }

        /// <summary>
        /// same structure as CONNMGR_CONNECTION_DETAILED_STATUS but with the fields already filled in and easier to get at
        /// </summary>
        public struct CONNMGR_CONNECTION_DETAILED_STATUS_EX {
            internal uint dwVer;
            internal uint dwParams;
            internal Type_Constants dwType;
            internal uint dwSubtype;
            internal Options_Constants dwFlags;
            internal uint dwSecure;
            internal Guid guidDestNet;
            internal Guid guidSourceNet;
            internal Status_Constants dwConnectionStatus;
            internal DateTime lastConnectTime;
            internal uint dwSignalQuality;
            internal string szDescription;
            internal string szAdapterName;
            internal IPAddress IPAddr;
            internal bool zero;
            /// <summary>
            /// Copies one native status record into managed values. Casts to the enums are
            /// unchecked, so native values outside the enums are kept as plain numbers.
            /// </summary>
            public CONNMGR_CONNECTION_DETAILED_STATUS_EX(CONNMGR_CONNECTION_DETAILED_STATUS old) {
                this.dwVer = old.dwVer;
                this.dwParams = old.dwParams;
                this.dwType = (Type_Constants)old.dwType;
                this.dwSubtype = old.dwSubtype;
                this.dwFlags = (Options_Constants)old.dwFlags;
                this.dwSecure = old.dwSecure;
                // The Guid is rebuilt from its bytes, so the record holds its own copy.
                this.guidDestNet = new Guid(old.guidDestNet.ToByteArray());
                this.guidSourceNet = new Guid(old.guidSourceNet.ToByteArray());
                this.dwConnectionStatus = (Status_Constants)old.dwConnectionStatus;
                try {
                    // The array is read as year, month, day, hour, minute, second and millisecond
                    // in the DateTime constructor's order. Index 2 is skipped because it sits
                    // between month and day and is not a constructor argument. Out-of-range values
                    // make the constructor throw, and the catch below handles that.
                    this.lastConnectTime = new DateTime(
                        old.LastConnectTime[0],
                        old.LastConnectTime[1],
                        old.LastConnectTime[3],
                        old.LastConnectTime[4],
                        old.LastConnectTime[5],
                        old.LastConnectTime[6],
                        old.LastConnectTime[7]);
                    // ToLocalTime shifts the raw value by the device's local offset as if it were
                    // UTC. The catch below only covers the constructor, not this shift.
                    this.lastConnectTime = lastConnectTime.ToLocalTime();
                } catch (ArgumentException) {
                    // somehow LastConnectTime contains invalid values on some devices probably caused by managed wifi implementation
                    // will probably just assume that DateTime.MinValue means: no connection

                    lastConnectTime = DateTime.MinValue;
                }

                this.dwSignalQuality = old.dwSignalQuality;
                // PtrToStringUni copies the text into managed strings now. The native buffer is
                // freed right after the list is built, so the pointers must not be kept.
                this.szDescription = Marshal.PtrToStringUni(old.pszDescription);
                this.szAdapterName = Marshal.PtrToStringUni(old.pszAdapterName);
                // A null address pointer, or bytes that IPAddress rejects with ArgumentException,
                // both give IPAddress.None. As a result IPAddr is never null on a record built
                // from native data. The pointer leads to the count of addresses and, at offset 8,
                // the first one as a SOCKADDR_STORAGE: an IPv4 one (family 2) has its 4 bytes 4
                // bytes in, an IPv6 one (family 23) its 16 bytes 8 bytes in.
                if (!old.pIPAddr.Equals(IntPtr.Zero)) {
                    bool v6 = Marshal.ReadInt16(old.pIPAddr, 8) == 23;
                    byte[] ip = new byte[v6 ? 16 : 4];
                    Marshal.Copy(new IntPtr(old.pIPAddr.ToInt64() + (v6 ? 16 : 12)), ip, 0, ip.Length);
                    try {
                        this.IPAddr = new IPAddress(ip);
                    }catch(ArgumentException) {
                        IPAddr = IPAddress.None;
                    }
                } else {
                    this.IPAddr = IPAddress.None;
                }
                this.zero = false;
            }
            /// <summary>
            /// This builds an empty record. With zero = true it is the "not found" result of
            /// getConnection. The strings are null and IPAddr is IPAddress.None.
            /// </summary>
            public CONNMGR_CONNECTION_DETAILED_STATUS_EX(bool zero) {
                this.dwVer = 0;
                this.dwParams = 0;
                this.dwType = (Type_Constants)0;
                this.dwSubtype = 0;
                this.dwFlags = (Options_Constants)0;
                this.dwSecure = 0;
                this.guidDestNet = Guid.Empty;
                this.guidSourceNet = Guid.Empty;
                this.dwConnectionStatus = (Status_Constants)0;
                this.lastConnectTime = DateTime.MinValue;
                this.dwSignalQuality = 0;
                this.szDescription = null;
                this.szAdapterName = null;
                IPAddr = IPAddress.None;
                this.zero = zero;
            }
            /// <summary>
            /// Check this before reading the fields of a getConnection result. A true value means
            /// every other field is a placeholder.
            /// </summary>
            public bool isZero { get { return zero; } }
            /// <summary>
            /// Reflection lists every field, including the zero flag, one "name: 'value'" line
            /// each. A null string prints as empty quotes.
            /// </summary>
            public string ToString() {
                StringBuilder s = new StringBuilder();
                System.Reflection.FieldInfo[] fields = this.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                foreach (System.Reflection.FieldInfo f in fields) {
                    s.Append(f.Name + ": '" + f.GetValue(this) + "'\r\n");
                }
                return s.ToString();
            }
        }

        /// <summary>
        /// These hold the last successful snapshot. A failed update leaves the previous values in
        /// place.
        /// </summary>
        private MIB_IFTABLE pIfTable = new MIB_IFTABLE();
        private _IP_INTERFACE_INFO interfaceInfo = new _IP_INTERFACE_INFO();
        private const int loopBType = (int)IF_Type.IF_TYPE_SOFTWARE_LOOPBACK;
        private const string loopBName = "MS Loopback Adapter";
        private List<CONNMGR_CONNECTION_DETAILED_STATUS_EX> connList = new List<CONNMGR_CONNECTION_DETAILED_STATUS_EX>();

        #region imports

        [DllImport("Iphlpapi.dll")]
        internal static extern uint GetIfTable(IntPtr pIfTable, ref uint pdwSize, bool bOrder);

        [DllImport("Iphlpapi.dll")]
        internal static extern uint GetInterfaceInfo(IntPtr pInterfaceInfo, ref uint dwOutBufLen);

        [DllImport("Cellcore.dll")]
        internal static extern uint ConnMgrQueryDetailedStatus(IntPtr pStatusBuffer, ref uint pcbBufferSize);

        [DllImport("Btdrt.dll")]
        internal static extern uint BthGetHardwareStatus(ref int pistatus);
        #endregion
        public InterfaceInfo() {
            update();
        }
        /// <summary>
        /// updateTraffic must run first. updateInterfaces looks up the loopback index in the
        /// interface table that updateTraffic fills. Using &amp;= instead of &amp;&amp; means all
        /// three steps run even after one fails. The result is true only if all succeed.
        /// </summary>
        public bool update() {
            bool success = updateTraffic();
            success &= updateInterfaces();
            success &= updateConnections();
            return success;
        }

        public bool updateConnections() {
            bool success = false;
            uint size = 0;

            // This first call passes no buffer. It only asks for the required size in bytes, so
            // its return value is ignored.
            ConnMgrQueryDetailedStatus(IntPtr.Zero, ref size);

            IntPtr pNativeData = Marshal.AllocCoTaskMem((int)size);
            if (ConnMgrQueryDetailedStatus(pNativeData, ref size) == 0) {
                // The old list is cleared only after a successful query. On failure, callers keep
                // seeing the previous snapshot.
                connList.Clear();
                IntPtr pCurrent = pNativeData;
                // The records form a chain through pNext inside the single buffer. The chain ends
                // at a null pointer, so the buffer must stay allocated until the loop finishes.
                while (!pCurrent.Equals(IntPtr.Zero)) {
                    CONNMGR_CONNECTION_DETAILED_STATUS structure = (CONNMGR_CONNECTION_DETAILED_STATUS)
                        Marshal.PtrToStructure(pCurrent, typeof(CONNMGR_CONNECTION_DETAILED_STATUS));
                    connList.Add(new CONNMGR_CONNECTION_DETAILED_STATUS_EX(structure));
                    pCurrent = structure.pNext;
                }
                success = true;
            } else {
                success = false;
            }
            // The buffer is freed on both the success and the failure path. Nothing built above
            // points into it anymore.
            Marshal.FreeCoTaskMem(pNativeData);
            return success;
        }

        public bool updateTraffic() {
            bool success = false;
            uint dwSize = 0;

            // The size query is expected to return 122, the insufficient-buffer code, together
            // with the needed size. Any other result stops here without touching the stored table.
            if (GetIfTable(IntPtr.Zero, ref dwSize, false) != 122)
                return false;

            IntPtr pIfTableBytes = Marshal.AllocCoTaskMem((int)dwSize);

            if (GetIfTable(pIfTableBytes, ref dwSize, false) == 0) {

                // The first DWORD of the buffer is the row count. Rows follow back to back from
                // offset 4, each taking the marshaled size of MIB_IFROW. For example, with 3 rows
                // they start at offsets 4, 4+s and 4+2s.
                pIfTable.dwNumEntries = (uint)Marshal.ReadInt32(pIfTableBytes, 0);

                pIfTable.table = new MIB_IFROW[pIfTable.dwNumEntries];

                int rowStructSize = Marshal.SizeOf(typeof(MIB_IFROW));
                int dwOffset = 4; // sizeof(DWORD)

                for (int i = 0; i < pIfTable.dwNumEntries; i++) {
                    IntPtr pCellOffset = new IntPtr(pIfTableBytes.ToInt64() + dwOffset);
                    pIfTable.table[i] = (MIB_IFROW)Marshal.PtrToStructure(pCellOffset, typeof(MIB_IFROW));
                    dwOffset += rowStructSize;
                }
                // The adapter list is rebuilt here so its loopback entry picks up the index from
                // the table just read. update() then runs updateInterfaces a second time.
                updateInterfaces();
                success = true;
            } else {
                success = false;
            }
            Marshal.FreeCoTaskMem(pIfTableBytes);

            return success;
        }

        public bool updateInterfaces() {
            bool success = false;
            uint dwSize = 0;
            // This first call only obtains the needed buffer size. Its return value is ignored.
            GetInterfaceInfo(IntPtr.Zero, ref dwSize);
            IntPtr pInterfaceInfoBytes = Marshal.AllocCoTaskMem((int)dwSize);
            if (GetInterfaceInfo(pInterfaceInfoBytes, ref dwSize) == 0) {
                // The layout is a leading adapter count at offset 0, followed from offset 4 by
                // fixed-size index/name entries.
                interfaceInfo.numAdapters = Marshal.ReadInt32(pInterfaceInfoBytes, 0);
                // One extra slot is reserved for a loopback entry that is added by hand below.
                // With 2 native adapters, the array holds 3 and numAdapters ends at 3.
                interfaceInfo._IP_ADAPTER_INDEX_MAP = new _IP_ADAPTER_INDEX_MAP[interfaceInfo.numAdapters + 1];
                int dwCheckOffset = 4;
                int atomSize = Marshal.SizeOf(typeof(_IP_ADAPTER_INDEX_MAP));
                for (int i = 0; i < interfaceInfo.numAdapters; i++) {
                    IntPtr nextCheck = new IntPtr(pInterfaceInfoBytes.ToInt64() + dwCheckOffset);
                    interfaceInfo._IP_ADAPTER_INDEX_MAP[i] = (_IP_ADAPTER_INDEX_MAP)Marshal.PtrToStructure(nextCheck, typeof(_IP_ADAPTER_INDEX_MAP));

                    dwCheckOffset += atomSize;
                }
                // The index comes from the interface table by type 24, the
                // IF_TYPE_SOFTWARE_LOOPBACK value. If no such row exists, -1 is stored, which
                // becomes 0xFFFFFFFF as a uint.
                interfaceInfo._IP_ADAPTER_INDEX_MAP[interfaceInfo.numAdapters].index = (uint)getInterfaceIndex(loopBType);
                interfaceInfo._IP_ADAPTER_INDEX_MAP[interfaceInfo.numAdapters].name = loopBName.ToCharArray();
                // The count is raised only after the loopback slot is filled, so loops over
                // numAdapters include it.
                interfaceInfo.numAdapters++;
                success = true;
            } else
                success = false;
            // The native buffer is freed after all entries were copied out by PtrToStructure.
            Marshal.FreeCoTaskMem(pInterfaceInfoBytes);
            return success;
        }

        /// <summary>
        /// retrieves the interface index with given interface type
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <returns>interface index or -1 if none can be found</returns>
        public int getInterfaceIndex(uint interfaceType)
        {
            for (int i = 0; i < pIfTable.dwNumEntries; i++)
            {
                if (pIfTable.table[i].dwType == interfaceType)
                    return (int)pIfTable.table[i].dwIndex;
            }
            return -1;
        }
        /// <summary>
        /// get 'index' in Mib_ifrow[] by 'dwIndex'
        /// </summary>
        /// <param name="interfaceIndex"></param>
        /// <returns></returns>
        public int getTableIndex(uint interfaceIndex)
        {
            for (int i = 0; i < pIfTable.dwNumEntries; i++)
            {
                if (pIfTable.table[i].dwIndex == interfaceIndex)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns the number of interfaces
        /// </summary>
        /// <returns></returns>
        public long dwNumEntries()
        {
            return pIfTable.dwNumEntries;
        }
        /// <summary>
        /// Return name of device
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public string wszName(long interfaceIndex)
        {
            // All the per-interface accessors below take an interface dwIndex, not an array
            // position. Each accessor returns a sentinel when the index is not in the last table
            // read: string.Empty, -1, null or UNKNOWN, depending on the return type.
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
            {
                return pIfTable.table[tableIndex].WSZName;
            }

            return string.Empty;
        }
        /// <summary>
        /// Returns interface index
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwIndex(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwIndex;
            return -1;
        }
        /// <summary>
        /// Returns interface type
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public IF_Type dwType(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return (IF_Type)pIfTable.table[tableIndex].dwType;
            return IF_Type.UNKNOWN;
        }

        /// <summary>
        /// MTU of the interface.
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwMtu(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwMtu;
            return -1;
        }
        /// <summary>
        /// Speed of the Interface
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwSpeed(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwSpeed;
            return -1;
        }
        /// <summary>
        /// length of physical address returned by bPhysAddr
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwPhysAddrLen(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwPhysAddrLen;
            return -1;
        }
        /// <summary>
        /// physical address (MAC or BT) of interface
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public PhysicalAddress bPhysAddr(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].BPhysAddr;
            return null;
        }
        /// <summary>
        /// Administrative status of the interface
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwAdminStatus(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwAdminStatus;
            return -1;
        }
        /// <summary>
        /// Oper status of the interface
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public IF_OPER_STATUS dwOperStatus(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
            {
                return (IF_OPER_STATUS)pIfTable.table[tableIndex].dwOperStatus;
            }
            return IF_OPER_STATUS.UNKNOWN;
        }
        /// <summary>
        /// time of last change in operational status
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwLastChange(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwLastChange;
            return -1;
        }
        /// <summary>
        /// number of octets received
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwInOctets(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwInOctets;
            return -1;
        }
        /// <summary>
        /// Number of unicast packets received (delivered to higher layer protocol).
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwInUcastPkts(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwInUcastPkts;
            return -1;
        }
        /// <summary>
        /// Number of non-unicast packets received (delivered to higher layer protocol).
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwInNUcastPkts(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwInNUcastPkts;
            return -1;
        }
        /// <summary>
        /// number of packets discarded
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwInDiscards(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwInDiscards;
            return -1;
        }
        /// <summary>
        /// number of receive errors
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwInErrors(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwInErrors;
            return -1;
        }
        /// <summary>
        /// number of packets received with protocol unknown or not supported
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwInUnknownProtos(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwInUnknownProtos;
            return -1;
        }
        /// <summary>
        /// number of octets transmitted
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwOutOctets(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwOutOctets;
            return -1;
        }
       /// <summary>
        /// number of unicast packets transmitted
       /// </summary>
       /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
       /// <returns></returns>
        public long dwOutUcastPkts(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwOutUcastPkts;
            return -1;
        }
        /// <summary>
        /// number of non-unicast packets transmitted
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwOutNUcastPkts(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwOutNUcastPkts;
            return -1;
        }
        /// <summary>
        /// number of transmit packets discarded
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwOutDiscards(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwOutDiscards;
            return -1;
        }
        /// <summary>
        /// number of transmit errors
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwOutErrors(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwOutErrors;
            return -1;
        }
        /// <summary>
        /// length of current output queue
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwOutQLen(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwOutQLen;
            return -1;
        }
        /// <summary>
        /// length of bDescr description
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public long dwDescrLen(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
                return pIfTable.table[tableIndex].dwDescrLen;
            return -1;
        }
        /// <summary>
        /// description of the interface - shitty ascii to unicode conversion
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public string bDescr(long interfaceIndex)
        {
            int tableIndex = getTableIndex((uint)interfaceIndex);
            if (tableIndex < pIfTable.dwNumEntries && tableIndex > -1)
            {
                return pIfTable.table[tableIndex].BDescr;
            }
            return null;
        }
        //=======
        //=== IP_Interface_Info
        //==
        /// <summary>
        /// Get the 'goofy name' of the interface with given interfaceIndex.
        /// </summary>
        /// <param name="interfaceIndex">use index as retrieived from getInterfaceIndex(IF_Type)</param>
        /// <returns></returns>
        public string getInterfaceName(int interfaceIndex)
        {
            // The stored uint index is compared as an int. A loopback entry stored as 0xFFFFFFFF
            // therefore matches -1.
            for (int i = 0; i < interfaceInfo.numAdapters; i++)
            {
                if ((int)interfaceInfo._IP_ADAPTER_INDEX_MAP[i].index == interfaceIndex)
                    return interfaceInfo._IP_ADAPTER_INDEX_MAP[i].Name;
            }
            return string.Empty;
        }
        /// <summary>
        /// Get the 'goofy name' of the first interface as reported by GetInterfaceInfo()
        /// </summary>
        /// <returns></returns>
        public string getFirstInterfaceName()
        {
            // The loopback entry is always last, so slot 0 is a native adapter whenever at least
            // one exists.
            if (interfaceInfo._IP_ADAPTER_INDEX_MAP != null && interfaceInfo._IP_ADAPTER_INDEX_MAP.Length > 0)
                return interfaceInfo._IP_ADAPTER_INDEX_MAP[0].Name;
            else
                return "";
        }

        /// <summary>
        /// Number of adapters in _ip_adapter_index_map and array of adapter names + indecies
        /// </summary>
        /// <returns></returns>
        public struct _IP_INTERFACE_INFO {
            public int numAdapters;
            public _IP_ADAPTER_INDEX_MAP[] _IP_ADAPTER_INDEX_MAP;
        }
        /// <summary>
        /// get adapters
        /// </summary>
        /// <returns></returns>
        public _IP_INTERFACE_INFO getInterfaces()
        {
            return interfaceInfo;
        }

        /// <summary>
        /// Gets the interface index that matches the interfaceName string given, returns -1 if interface not found
        /// </summary>
        /// <param name="interfaceName">check wich one you want by using getInterfaceName(int interfaceIndex), you may use part of the name</param>
        /// <returns></returns>
        public int getInterfaceIndex(string interfaceName) {
            if (!string.IsNullOrEmpty(interfaceName)) {
                for (int i = 0; i < interfaceInfo.numAdapters; i++) {
                    string Name = interfaceInfo._IP_ADAPTER_INDEX_MAP[i].Name;
                    if (!string.IsNullOrEmpty(Name) && Name.IndexOf(interfaceName) != -1) {
                        return (int)interfaceInfo._IP_ADAPTER_INDEX_MAP[i].index;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// This returns the live list itself. The next updateConnections clears and refills it,
        /// even for holders of an earlier reference.
        /// </summary>
        public List<CONNMGR_CONNECTION_DETAILED_STATUS_EX> getConnections { get { return connList; } }

        /// <summary>
        /// gets the last connection info store for adapter with name.
        /// </summary>
        /// <param name="adapterName">usually in format vodafoneNL</param>
        /// <returns>info of connection. ret.isZero = true means no info found</returns>
        public CONNMGR_CONNECTION_DETAILED_STATUS_EX getConnection(string adapterName) {
            if (!string.IsNullOrEmpty(adapterName)) {
                for (int i = 0; i < connList.Count; i++) {
                    if (!string.IsNullOrEmpty(connList[i].szAdapterName) &&
                        connList[i].szAdapterName.Equals(adapterName, StringComparison.OrdinalIgnoreCase)) {
                        return connList[i];
                    }
                }
            }
            return new CONNMGR_CONNECTION_DETAILED_STATUS_EX(true);
        }
        /// <summary>
        /// retrieve the last connection time for adapter with name.
        /// </summary>
        /// <param name="adapterName">usually in format vodafoneNL</param>
        /// <returns>DateTime of connection or DateTime.MinValue if no info was retrieved</returns>
        public DateTime getLastConnectionTime(string adapterName) {
            CONNMGR_CONNECTION_DETAILED_STATUS_EX ret = getConnection(adapterName);
            if (!ret.isZero)
				return ret.lastConnectTime;
            else
                return DateTime.MinValue;
        }
        /// <summary>
        /// retrieve the connection status for adapter with name.
        /// </summary>
        /// <param name="adapterName">usually in format vodafoneNL</param>
        /// <returns>status of connection. CONNMGR_STATUS_UNKNOWN if name is not found in store or adapter read interface error</returns>
        public Status_Constants getConnectionState(string adapterName) {
            CONNMGR_CONNECTION_DETAILED_STATUS_EX ret = getConnection(adapterName);
            if (!ret.isZero)
                return ret.dwConnectionStatus;
            else
                return Status_Constants.CONNMGR_STATUS_UNKNOWN;
        }

        /// <summary>
        /// Get the hardware status of the internal bluetooth chip (if one is present)
        /// </summary>
        /// <returns>get bth hardware status as int</returns>
        public static BthStatus getBthGetHardwareStatus() {
            int hardwareStatus = 0;
            // Only a return of 0 is trusted. Any other result reports HCI_HARDWARE_UNKNOWN, the
            // same value the hardware itself may report.
            if (BthGetHardwareStatus(ref hardwareStatus) == 0)
                return (BthStatus)hardwareStatus;
            else
                return BthStatus.HCI_HARDWARE_UNKNOWN;
        }

        #region interfaces defs
        public enum Type_Constants {
            CM_CONNTYPE_UNKNOWN = 0x00,
            CM_CONNTYPE_CELLULAR = 0x01,
            CM_CONNTYPE_NIC = 0x02,
            CM_CONNTYPE_BLUETOOTH = 0x03,
            CM_CONNTYPE_UNIMODEM = 0x04,
            CM_CONNTYPE_VPN = 0x05,
            CM_CONNTYPE_PROXY = 0x06,
            CM_CONNTYPE_PC = 0x07
        };
        public enum Options_Constants {
            CM_DSF_BILLBYTIME = 0x01,  //The network provider uses a billing scheme based on the time of use.
            CM_DSF_ALWAYSON = 0x02,  //The connection is always on.
            CM_DSF_SUSPENDRESUME = 0x04  //The network device needs to get suspended before connection establishment.
        };
        public enum Status_Constants {
            CONNMGR_STATUS_UNKNOWN = 0x00000000,
            CONNMGR_STATUS_CONNECTED = 0x00000010,
            CONNMGR_STATUS_SUSPENDED = 0x00000011,
            CONNMGR_STATUS_DISCONNECTED = 0x00000020,
            CONNMGR_STATUS_CONNECTIONFAILED = 0x00000021,
            CONNMGR_STATUS_CONNECTIONCANCELED = 0x00000022,
            CONNMGR_STATUS_CONNECTIONDISABLED = 0x00000023,
            CONNMGR_STATUS_NOPATHTODESTINATION = 0x00000024,
            CONNMGR_STATUS_WAITINGFORPATH = 0x00000025,
            CONNMGR_STATUS_WAITINGFORPHONE = 0x00000026,
            CONNMGR_STATUS_PHONEOFF = 0x00000027,
            CONNMGR_STATUS_EXCLUSIVECONFLICT = 0x00000028,
            CONNMGR_STATUS_NORESOURCES = 0x00000029,
            CONNMGR_STATUS_CONNECTIONLINKFAILED = 0x0000002A,
            CONNMGR_STATUS_AUTHENTICATIONFAILED = 0x0000002B,
            CONNMGR_STATUS_WAITINGCONNECTION = 0x00000040,
            CONNMGR_STATUS_WAITINGFORRESOURCE = 0x00000041,
            CONNMGR_STATUS_WAITINGFORNETWORK = 0x00000042,
            CONNMGR_STATUS_WAITINGDISCONNECTION = 0x00000080,
            CONNMGR_STATUS_WAITINGCONNECTIONABORT = 0x00000081
        };
        public enum BthStatus {
            HCI_HARDWARE_UNKNOWN = 0,
            HCI_HARDWARE_NOT_PRESENT = 1,
            HCI_HARDWARE_INITIALIZING = 2,
            HCI_HARDWARE_RUNNING = 3,
            HCI_HARDWARE_SHUTDOWN = 4,
            HCI_HARDWARE_ERROR = 5
        }
        public enum IF_OPER_STATUS {
            IF_OPER_STATUS_NON_OPERATIONAL = 0,
            IF_OPER_STATUS_UNREACHABLE = 1,
            IF_OPER_STATUS_DISCONNECTED = 2,
            IF_OPER_STATUS_CONNECTING = 3,
            IF_OPER_STATUS_CONNECTED = 4,
            IF_OPER_STATUS_OPERATIONAL = 5,
            /// <summary>
            /// UNKNOWN lies outside the native range. It is returned only by the accessors, when
            /// the interface is not found.
            /// </summary>
            UNKNOWN = 1337
        }
        public enum IF_Type {
            IF_TYPE_OTHER = 1,
            IF_TYPE_ETHERNET_CSMACD = 6,
            IF_TYPE_ISO88025_TOKENRING = 9,
            IF_TYPE_PPP = 23,
            IF_TYPE_SOFTWARE_LOOPBACK = 24,
            IF_TYPE_ATM = 37,
            IF_TYPE_IEEE80211 = 71,
            IF_TYPE_TUNNEL = 131,
            IF_TYPE_IEEE1394 = 144,
            /// <summary>
            /// UNKNOWN is the accessors' not-found result, not a value read from the table.
            /// </summary>
            UNKNOWN = 1337
        }
        /// <summary>
        /// The field order and sizes must match the native record exactly, because PtrToStructure
        /// reads it straight from the connection manager buffer. The last connect time takes eight
        /// 16-bit slots.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CONNMGR_CONNECTION_DETAILED_STATUS {
            internal IntPtr pNext;
            internal uint dwVer;
            internal uint dwParams;
            internal uint dwType;
            internal uint dwSubtype;
            internal uint dwFlags;
            internal uint dwSecure;
            internal Guid guidDestNet;
            internal Guid guidSourceNet;
            internal IntPtr pszDescription;
            internal IntPtr pszAdapterName;
            internal uint dwConnectionStatus;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            internal ushort[] LastConnectTime;
            internal uint dwSignalQuality;
            internal IntPtr pIPAddr;
        };
        #endregion
    }
}
