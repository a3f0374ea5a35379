/*
 * Drives a connection to one Bluetooth LE peripheral through a state machine run on a background
 * task, and forwards data from its notify characteristic over MessagingCenter. Start stores the
 * peripheral and launches ConnectionTask, which blocks on an auto-reset event and handles the
 * current state each time SetConnectionState signals a change. Bluetooth manager callbacks advance
 * the states that wait on the device. A normal run goes Idle, Starting, Connecting,
 * DiscoveringServices, WaitingForDiscovery, EnablingNotifications, EnablingWrites, Ready. A
 * disconnect or timeout passes through ShuttingDown back to Idle, which reconnects to the same
 * peripheral, until Stop sets the stop flag and the task ends.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using ZALRONEX.Spectrometer.OnSiteW.Bluetooth;
using Xamarin.Forms;

namespace SciR.Classes
{
    internal class ConnectionManager
    {
        private readonly IBluetoothManager _bluetoothManager;
        /// <summary>
        /// Auto-reset signal that wakes ConnectionTask for one pass over the current state; every
        /// SetConnectionState call that changes the state sets it.
        /// </summary>
        private readonly AutoResetEvent _stateChangedEvent;
        /// <summary>
        /// Makes the stop coercion, the state write, the signal and the ConnectionStateChanged
        /// event one step, since both the task and Bluetooth callbacks change state.
        /// </summary>
        private readonly object _syncObj;
        /// <summary>
        /// Non-null while a connection run exists; the callbacks ignore events while it is null,
        /// and Start does nothing while it is set.
        /// </summary>
        private Task _connectionTask;
        private ConnectionStates _connectionState;
        private IBleCharacteristic _readCharacteristic;
        private IBleCharacteristic _writeCharacteristic;
        private bool _isConnected;
        /// <summary>
        /// Set by Stop; makes SetConnectionState turn every non-Idle state into ShuttingDown, and
        /// makes the ShuttingDown pass end the task.
        /// </summary>
        private bool _stopRequested;
        /// <summary>
        /// True after a Ready pass with a peripheral; cleared when an Idle pass starts a new
        /// attempt, on stop and on reset.
        /// </summary>
        private bool _peripheralStatus;
        public bool PeripheralStatus { get { return _peripheralStatus; } set { _peripheralStatus = value; } }

        internal ConnectionManager()
        {
            _syncObj = new object();
            // The handlers subscribed here act only while a task exists and only for the current
            // Peripheral or its notify characteristic.
            _bluetoothManager = DependencyService.Get<IBluetoothManager>();
            _bluetoothManager.PeripheralConnected += OnBleServicePeripheralConnected;
            _bluetoothManager.PeripheralDisconnected += OnBleServicePeripheralDisconnected;
            _bluetoothManager.ServiceDiscoveryCompleted += OnBleServiceDiscoveryCompleted;
            _bluetoothManager.CharacteristicValueChanged += OnBleServiceCharacteristicValueChanged;

            _stateChangedEvent = new AutoResetEvent(false);

            SetConnectionState(ConnectionStates.Idle);
            // Drops any signal raised by the Idle change above, so no state pass is pending before
            // Start.
            _stateChangedEvent.Reset();
            Peripheral = null;
            PeripheralStatus = false;
        }

        internal IBlePeripheral Peripheral { get; private set; }

        internal IBleCharacteristic WriteCharacteristic
        {
            get { return _writeCharacteristic; }
        }

        internal event Action<ConnectionStates> ConnectionStateChanged;

        /// <summary>
        /// Does nothing while a run exists, so a call with another peripheral is ignored until Stop
        /// clears the task.
        /// </summary>
        internal void Start(IBlePeripheral peripheral)
        {
            if (_connectionTask == null)
            {
                Thread.Sleep(500);
                Peripheral = peripheral;
                _readCharacteristic = null;
                _writeCharacteristic = null;
                _isConnected = false;
                _stopRequested = false;
                // Written directly so the following Idle is a real change: the signal is set and
                // listeners see Idle, giving the new task its first pass, which with Peripheral
                // set moves to Starting.
                _connectionState = ConnectionStates.ShuttingDown;
                SetConnectionState(ConnectionStates.Idle);
                _connectionTask = Task.Run(() => ConnectionTask());
            }
        }

        /// <summary>
        /// The stop flag forces ShuttingDown, whose pass disconnects, clears Peripheral, goes Idle
        /// and returns, which completes the awaited task.
        /// </summary>
        internal async Task Stop()
        {
            try
            {
                if (_connectionTask != null)
                {
                    _stopRequested = true;
                    SetConnectionState(ConnectionStates.ShuttingDown);
                    Thread.Sleep(500);
                    await _connectionTask.ConfigureAwait(false);
                    _connectionTask = null;
                    // Once the task has ended, scanning is stopped, the discovered list cleared
                    // and scanning started again.
                    _bluetoothManager.StopPeripheralScan();
                    _bluetoothManager.ClearDiscoveredPeripherals();
                    _bluetoothManager.StartPeripheralScan();
                }
            }
            catch (Exception ex)
            {
                // A faulted task is dropped too, so Start can connect again.
                _connectionTask = null;
                App.TrackException(ex);
            }
        }

        /// <summary>
        /// Disconnects and forgets the peripheral without ending the task; a running task keeps
        /// waiting, and its Idle pass does nothing while Peripheral is null.
        /// </summary>
        internal void ResetPeripheralConnectivity()
        {
            try
            {
                if (Peripheral != null)
                {
                    _isConnected = false;
                    _bluetoothManager.DisconnectFromPeripheral(Peripheral);
                }

                SetConnectionState(ConnectionStates.Idle);
                // Clears the signal the Idle change just raised.
                _stateChangedEvent.Reset();
                Peripheral = null;
                PeripheralStatus = false;
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }

        /// <summary>
        /// Only a connect of the current Peripheral during Connecting counts; the
        /// DiscoveringServices change is the signal the Connecting pass waits for.
        /// </summary>
        private void OnBleServicePeripheralConnected(IBlePeripheral p)
        {
            if (_connectionTask != null && _connectionState == ConnectionStates.Connecting && p == Peripheral)
            {
                _isConnected = true;
                SetConnectionState(ConnectionStates.DiscoveringServices);
            }
        }

        /// <summary>
        /// Acts in any state: the ShuttingDown pass disconnects and, unless a stop was requested,
        /// returns to Idle, which reconnects.
        /// </summary>
        private void OnBleServicePeripheralDisconnected(IBlePeripheral p)
        {
            if (_connectionTask != null && p == Peripheral)
            {
                _isConnected = false;
                _readCharacteristic = null;
                _writeCharacteristic = null;
                SetConnectionState(ConnectionStates.ShuttingDown);
            }
        }

        private void OnBleServiceDiscoveryCompleted(IBlePeripheral p)
        {
            // Accepted only while waiting for discovery; the state change ends that pass's 10
            // second wait.
            if (_connectionTask != null && _connectionState == ConnectionStates.WaitingForDiscovery && p == Peripheral)
            {
                foreach (var s in p.Services)
                    foreach (var c in s.Characteristics)
                    {
                    }

                SetConnectionState(ConnectionStates.EnablingNotifications);
            }
        }

        /// <summary>
        /// Only values from the notify characteristic found in EnablingNotifications are forwarded,
        /// with that characteristic as sender and the bytes passed on as received.
        /// </summary>
        private void OnBleServiceCharacteristicValueChanged(IBleCharacteristic characteristic, byte[] value)
        {
            if (_connectionTask != null && characteristic == _readCharacteristic)
            {
                MessagingCenter.Send<object, byte[]>(characteristic, MessageIds.PacketReceived, value);
            }
        }

        private void SetConnectionState(ConnectionStates newState)
        {
            lock (_syncObj)
            {
                // Once a stop is requested any state but Idle, the one a stopped task ends in,
                // becomes ShuttingDown, so the task cannot step over the stop.
                if (_stopRequested && newState != ConnectionStates.Idle)
                {
                    newState = ConnectionStates.ShuttingDown;
                }

                // Setting the current state again raises nothing and sets no signal. Listeners run
                // inside the lock, on whichever thread made the change.
                if (_connectionState != newState)
                {
                    _connectionState = newState;
                    _stateChangedEvent.Set();
                    OnConnectionStateChanged(newState);
                }
            }
        }

        private void OnConnectionStateChanged(ConnectionStates newState)
        {
            ConnectionStateChanged?.Invoke(newState);
        }

        /// <summary>
        /// Returns the first characteristic with the notify UUID in the first service with the
        /// service UUID, or null if either is missing.
        /// </summary>
        private static IBleCharacteristic FindReadCharacteristic(IBlePeripheral blePeripheral)
        {
            var microNirServiceUUID = MicroNIRGUID.Service;
            var bleService = blePeripheral.Services.FirstOrDefault(s => s.ServiceUUID == microNirServiceUUID);
            if (bleService != null)
            {
                var txPortChrUUID = MicroNIRGUID.NotifyCharacteristic;
                return bleService.Characteristics.FirstOrDefault(c => c.CharacteristicUUID == txPortChrUUID);
            }

            return null;
        }

        /// <summary>
        /// Same lookup as FindReadCharacteristic, using the write UUID.
        /// </summary>
        private static IBleCharacteristic FindWriteCharacteristic(IBlePeripheral blePeripheral)
        {
            var microNirServiceUUID = MicroNIRGUID.Service;
            var bleService = blePeripheral.Services.FirstOrDefault(s => s.ServiceUUID == microNirServiceUUID);
            if (bleService != null)
            {
                var writeCharacteristicUUID = MicroNIRGUID.WriteCharacteristic;
                return bleService.Characteristics.FirstOrDefault(c => c.CharacteristicUUID == writeCharacteristicUUID);
            }

            return null;
        }

        /// <summary>
        /// The wait consumes the auto-reset signal, so it is set again for ConnectionTask's own
        /// wait to return and handle the new state; false means the timeout passed with no change.
        /// </summary>
        private bool WaitForStateChange(int msecTimeout)
        {
            if (_stateChangedEvent.WaitOne(msecTimeout))
            {
                _stateChangedEvent.Set(); // Make sure other threads know about change too.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs one pass per signal; each case starts the next step and sets its state, or waits
        /// for a callback to change it. After Start, for example, Idle sets Starting, whose pass
        /// sets Connecting and asks the manager to connect.
        /// </summary>
        private void ConnectionTask()
        {
            while (_stateChangedEvent.WaitOne())
            {
                switch (_connectionState)
                {
                    case ConnectionStates.Idle:
                        if (Peripheral != null)
                        {
                            PeripheralStatus = false;
                            SetConnectionState(ConnectionStates.Starting);
                        }
                        break;

                    case ConnectionStates.Starting:
                        if (Peripheral != null)
                        {
                            // Set before connecting, so a fast connected callback, which requires
                            // Connecting, is not missed.
                            SetConnectionState(ConnectionStates.Connecting);
                            _bluetoothManager.ConnectToPeripheral(Peripheral);
                        }
                        break;

                    case ConnectionStates.Connecting:
                        // Waits 30000 ms, 30 seconds, for PeripheralConnected; a timeout shuts
                        // down and, through Idle, retries.
                        if (!WaitForStateChange(30000))
                        {
                            SetConnectionState(ConnectionStates.ShuttingDown);
                        }
                        break;

                    case ConnectionStates.DiscoveringServices:
                        if (Peripheral != null && _isConnected)
                        {
                            // Set before DiscoverServices, so a quick completion callback finds
                            // WaitingForDiscovery.
                            SetConnectionState(ConnectionStates.WaitingForDiscovery);
                            Peripheral.DiscoverServices();
                        }

                        break;

                    case ConnectionStates.WaitingForDiscovery:
                        // Waits 10 seconds for ServiceDiscoveryCompleted before shutting down.
                        if (!WaitForStateChange(10000))
                        {
                            SetConnectionState(ConnectionStates.ShuttingDown);
                        }
                        break;

                    case ConnectionStates.EnablingNotifications:
                        if (Peripheral != null && _isConnected)
                        {
                            if (_readCharacteristic == null)
                            {
                                _readCharacteristic = FindReadCharacteristic(Peripheral);
                            }

                            // If the characteristic is not found, the state stays and no signal is
                            // set, so the task waits for the next change, such as a disconnect or
                            // Stop.
                            if (_readCharacteristic != null)
                            {
                                _readCharacteristic.EnableNotifications(true);
                                SetConnectionState(ConnectionStates.EnablingWrites);
                            }
                        }
                        break;

                    case ConnectionStates.EnablingWrites:
                        if (Peripheral != null && _isConnected)
                        {
                            if (_writeCharacteristic == null)
                            {
                                _writeCharacteristic = FindWriteCharacteristic(Peripheral);
                            }

                            if (_writeCharacteristic != null)
                            {
                                SetConnectionState(ConnectionStates.Ready);
                            }
                        }
                        break;

                    // Ready sets no further state; the task waits until a disconnect or Stop
                    // signals.
                    case ConnectionStates.Ready:
                        if (Peripheral != null)
                        {
                            PeripheralStatus = true;
                        }
                        break;

                    case ConnectionStates.ShuttingDown:
                        if (_writeCharacteristic != null)
                        {
                            _writeCharacteristic = null;
                        }

                        if (_readCharacteristic != null)
                        {
                            _readCharacteristic = null;
                        }

                        if (Peripheral != null)
                        {
                            _isConnected = false;
                            _bluetoothManager.DisconnectFromPeripheral(Peripheral);
                        }

                        // Only a stop ends the loop; otherwise Idle with the same Peripheral
                        // starts a new connection attempt.
                        if (_stopRequested)
                        {
                            Peripheral = null;
                            PeripheralStatus = false;
                            // Idle is never coerced, so listeners see Idle before the task
                            // returns.
                            SetConnectionState(ConnectionStates.Idle);
                            return;
                        }

                        SetConnectionState(ConnectionStates.Idle);
                        break;
                }
            }
        }
    }
}
