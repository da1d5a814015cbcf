using System;
using System.Collections.Generic;
using System.Net;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Threading;
using VELSATO.Application.Powersupply;

namespace VELSATO.Interface.XPort
{
    public class XPortHandler : IPowersupply
    {
        /// <summary>
        /// Caps the number of probe threads running at once during a search.
        /// </summary>
        private const Int32 _MAX_THREADS_ = 15;

        private List<XPortUdp>  _Devices;
        /// <summary>
        /// Get a list of all devices that shall be managed by this handler.
        /// </summary>
        public List<XPortUdp> Devices
        {
            get
            {
                return _Devices;
            }
        }

        private XPortUdp       _ActiveDevice;
        /// <summary>
        /// Get the selected device this powerswitch shall work on.
        /// </summary>
        public XPortUdp ActiveDevice
        {
            get
            {
                return _ActiveDevice;
            }
        }
        
        /// <summary>
        /// Binary semaphore guarding _Devices while search threads add to it.
        /// </summary>
        private Semaphore      _semDevices;

        private List<Thread>   _searchThreads;

        /// <summary>
        /// Creates a XPortHandler to use with VELSATO XPort-PowerSupply devices.
        /// </summary>
        public XPortHandler()
        {
            _Devices = new List<XPortUdp>();
            _Devices.Clear();
            _ActiveDevice = null;
            _semDevices = new Semaphore(1, 1);
        }

        /// <summary>
        /// Searches for devices between a given IP start address and a given IP end address.
        /// </summary>
        /// <param name="ipStartAddress">The start address of the devices to find.</param>
        /// <param name="ipEndAddress">The end address of the devices to find.</param>
        /// <param name="SubnetMask">The desired subnetmask</param>
        /// <returns>
        /// 0 - everything is fine</returns>
        public Int32 Search(IPAddress ipStartAddress, IPAddress ipEndAddress, IPAddress SubnetMask)
        {
            Int32 ret = 0;
            // Every search starts from an empty device list, dropping devices found earlier.
            _Devices.Clear();
            try
            {
                if (ret == 0)
                {
                    _searchThreads = new List<Thread>();
                    _searchThreads.Clear();

                    List<IPAddress> addresses = NetworkCalculations.GetIPListOfSubnet(ipStartAddress.ToString(), SubnetMask.ToString());
                    // The last address returned by GetIPListOfSubnet is never probed, because the
                    // loop stops one short of Count.
                    for (int i = 0; i < addresses.Count - 1; i++)
                    {
                        IPAddress addr = addresses[i];

                        // Compares the raw address bytes read as a machine-order UInt32, which is
                        // not numeric address order on little-endian hosts, so the range check and
                        // the break depend on that byte order.
                        if (BitConverter.ToUInt32(addr.GetAddressBytes(), 0) >= BitConverter.ToUInt32(ipStartAddress.GetAddressBytes(), 0))
                        {
                            if (BitConverter.ToUInt32(addr.GetAddressBytes(), 0) <= BitConverter.ToUInt32(ipEndAddress.GetAddressBytes(), 0))
                            {
                                // Waits for running probes to finish before starting another; each
                                // probe removes itself from _searchThreads on exit.
                                while (_searchThreads.Count >= _MAX_THREADS_)
                                {
                                    Thread.Sleep(300);
                                }

                                // addr is declared inside the loop body, so each thread captures
                                // its own address.
                                Thread searchThread = new Thread(() => SearchThreadMain(addr));
                                // The thread name is the address string; SearchThreadMain finds
                                // its own entry in _searchThreads by this name.
                                searchThread.Name = addr.ToString();
                                lock (_searchThreads) _searchThreads.Insert(0, searchThread);
                                searchThread.Start();
                                // Spaces thread starts 300 ms apart, so a /24 takes at least about
                                // 76 seconds to launch.
                                Thread.Sleep(300);
                            }
                            else
                                break;
                        }
                    }
                    // Search returns only after every probe thread has removed itself, so Devices
                    // is complete when it returns.
                    while (_searchThreads.Count > 0)
                    {
                        Thread.Sleep(300);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception Search: " + ex.Message);
            }

            return (ret);
        }

        /// <summary>
        /// Searches for devices in the subnet of a given IP address.
        /// </summary>
        /// <param name="ipStartAddress">An address within the subnet to search.</param>
        /// <param name="SubnetMask">The desired subnetmask</param>
        /// <returns>
        /// 0 - everything is fine</returns>
        public Int32 Search(IPAddress ipStartAddress, IPAddress SubnetMask)
        {
            Int32 ret = 0;
            _Devices.Clear();
            try
            {
                if (ret == 0)
                {
                    _searchThreads = new List<Thread>();
                    _searchThreads.Clear();

                    // Unlike the range overload, every address in the subnet except the last is
                    // probed.
                    List<IPAddress> addresses = NetworkCalculations.GetIPListOfSubnet(ipStartAddress.ToString(), SubnetMask.ToString());
                    for (int i = 0; i < addresses.Count - 1; i++)
                    {
                        while (_searchThreads.Count >= _MAX_THREADS_)
                        {
                            Thread.Sleep(300);
                        }
                        IPAddress addr = addresses[i];
                        Thread searchThread = new Thread(() => SearchThreadMain(addr));
                        searchThread.Name = addr.ToString();
                        lock (_searchThreads) _searchThreads.Insert(0, searchThread);
                        searchThread.Start();
                        Thread.Sleep(300);
                    }
                    while (_searchThreads.Count > 0)
                    {
                        Thread.Sleep(300);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception Search: " + ex.Message);
            }

            return (ret);
        }

        private void SearchThreadMain(IPAddress addr)
        {
            try
            {
                XPortUdp device = new XPortUdp(addr);
                Int32 ret = device.GetFirmware();
                // A device is listed only if it answers the firmware query and then passes
                // ScanDevice.
                if (ret == 0)
                {
                    if (ScanDevice(ref device) == true)
                    {
                        _semDevices.WaitOne();
                        _Devices.Add(device);
                        Trace.WriteLine("Found Device: " + addr.ToString());
                        _semDevices.Release();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception SearchThreadMain[" + addr.ToString() + "]: " + ex.Message);
            }
            // Runs even after an exception, so the thread always leaves _searchThreads and the waiting loops
            // in Search can end.
            lock (_searchThreads)
            {
                Trace.WriteLine("Remove Thread: " + _searchThreads.Find(x => x.Name == addr.ToString()).Name);
                _searchThreads.Remove(_searchThreads.Find(x => x.Name == addr.ToString()));
            }
        }

        
        /// <summary>
        /// Set a new ip address on an XPort device.
        /// </summary>
        /// <param name="ActualAddress">The ip address the XPort device has right now.</param>
        /// <param name="NewAddress">The new IP address to be assigned to the device.</param>
        /// <returns>0 on success, -1 if the device does not answer at the new address, -99 if the device was not found.</returns>
        public Int32 SetIP(IPAddress ActualAddress, IPAddress NewAddress)
        {
            Int32 ret = 0;
            XPortUdp lDevice;

            lDevice = SelectDevice(ActualAddress);
            if (lDevice != null)
            {
                // The current setup 0 block is read, copied, and written back with only the IP
                // changed, keeping the other settings.
                ret = lDevice.GetSetup(XPortConfigCmds.xcmdGetSetup0);
                if (ret == 0)
                {
                    XPortSetup0 setup0 = new XPortSetup0();
                    setup0 = Conversion.fromBytes<XPortSetup0>(Conversion.getBytes(lDevice.Setup0));
                    // IPAddress.Address holds the address in network byte order as a little-endian
                    // integer, matching the field layout expected here.
                    setup0.IP = (UInt32)NewAddress.Address;
                    lDevice.SetSetup(XPortConfigCmds.xcmdSetSetup0, setup0);
                }

                // Gives the device 10 seconds to apply the new address before it is queried there;
                // this wait happens even if reading setup 0 failed.
                Thread.Sleep(10000);
                lDevice.RemoteIP = NewAddress;

                // The result is taken from this read at the new address, so an earlier failure to
                // read or write setup 0 shows only as -1.
                ret = lDevice.GetSetup(XPortConfigCmds.xcmdGetSetup0);
                if (ret != 0)
                {
                    ret = -1;
                }
            }
            else
                ret = -99;
            return (ret);
        }

        /// <summary>
        /// Select the one and only devices that shall be used for switching etc.
        /// Convenient method for only one device used.
        /// </summary>
        /// <param name="ActualAddress">The actual address of the device to select</param>
        /// <returns>The device that has been selected and is active,
        ///          or null if the device is not present.</returns>
        public XPortUdp SelectDevice(IPAddress ActualAddress)
        {
            XPortUdp device = null;

            // A device already in Devices is reused without being queried again.
            device = FindKnownDevice(ActualAddress);
            if (device != null)
            {
                _ActiveDevice = device;
            }
            else
            {
                // An unknown address is probed and added to Devices only if it answers all setup
                // queries.
                device = new XPortUdp(ActualAddress);
                if (ScanDevice(ref device) == true)
                {
                    _Devices.Add(device);
                    _ActiveDevice = device;
                }
                else
                {
                    device = null;
                    _ActiveDevice = null;
                }
            }
            return device;
        }

        /// <summary>
        /// Queries firmware, then setup blocks 0, 1, 3, 4 and 7 in order, stopping at the first
        /// failure. The result of the setup 7 query is not checked, so success means everything up
        /// to setup 4 answered.
        /// </summary>
        private Boolean ScanDevice(ref XPortUdp device)
        {
            Boolean ret = false;
            Int32 result = device.GetFirmware();

            if (result == 0)
            {
                result = device.GetSetup(XPortConfigCmds.xcmdGetSetup0);
            }
            if (result == 0)
            {
                result = device.GetSetup(XPortConfigCmds.xcmdGetSetup1);
            }
            if (result == 0)
            {
                result = device.GetSetup(XPortConfigCmds.xcmdGetSetup3);
            }
            if (result == 0)
            {
                result = device.GetSetup(XPortConfigCmds.xcmdGetSetup4);
            }
            if (result == 0)
            {
                result = device.GetSetup(XPortConfigCmds.xcmdGetSetup7);
                ret = true;
            }

            return ret;
        }

        private XPortUdp FindKnownDevice(IPAddress actualAddress)
        {
            XPortUdp ret = null;
            foreach (XPortUdp device in _Devices)
            {
                // Matches on the address as the device reports it, not on the address used to
                // reach it.
                if (device.IP.Address == actualAddress.Address)
                {
                    ret = device;
                    break;
                }
            }
            return ret;
        }

        public bool ConfigureRePowerTimeAfterSwitchOff(int Time, int portNumber)
        {
            return true;
        }

        public bool SwitchOn(int portNumber)
        {
            bool ret = false;
            // Without SelectDevice or SetIP first, no device is active and switching always fails.
            if (_ActiveDevice == null)
            {
                ret = false;
            }
            else if (_ActiveDevice.Switch(portNumber, true) == 0)
            {
                ret = true;
            }

            return ret;
        }

        public bool SwitchOff(int portNumber)
        {
            bool ret = false;
            if (_ActiveDevice == null)
            {
                ret = false;
            }
            else
            {
                // portNumber is ignored. Outputs 0 and 1 are set on and output 2 off, then output
                // 0 is pulsed off for 200 ms and set on again after another 200 ms. Any failed
                // step stops the sequence and returns false.
                Int32 result = _ActiveDevice.Switch(0, true);
                if (result == 0)
                {
                    result = _ActiveDevice.Switch(1, true);
                }
                if (result == 0)
                {
                    result = _ActiveDevice.Switch(2, false);
                }
                if (result == 0)
                {
                    Thread.Sleep(200);
                }
                if (result == 0)
                {
                    result = _ActiveDevice.Switch(0, false);
                }
                if (result == 0)
                {
                    Thread.Sleep(200);
                }
                if (result == 0)
                {
                    result = _ActiveDevice.Switch(0, true);
                }
                if (result == 0)
                {
                    ret = true;
                }
            }

            return ret;
        }
    }
}
