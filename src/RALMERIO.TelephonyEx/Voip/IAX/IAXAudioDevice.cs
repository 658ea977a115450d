/*
 * Describes the audio devices the IAX layer reports and tracks which of them are chosen for input,
 * output and ringing. IAXAudioDevice is a fixed record of id, name and capabilities, filled once
 * through its internal constructor. IAXAudioDevices wraps a list of those records read-only and
 * keeps three selected ids. Each public selection stores one id and then sends all three together
 * to the native audio layer, so every call re-applies the other two as well.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RALMERIO.TelephonyEx.Voip.IAX
{
    public class IAXAudioDevice
    {

        private int FId;
        private string FName;
        private AudioCapability FCapabilities;


        #region Public and internal



        internal IAXAudioDevice()
        {
        }

        /// <summary>
        /// Values are set only here; the class has no setters, so a device keeps them for its
        /// lifetime.
        /// </summary>
        internal IAXAudioDevice(int id, string name, AudioCapability capabilities)
        {
            FId = id;
            FName = name;
            FCapabilities = capabilities;
        }

        /// <summary>
        /// Returns the name alone, so list controls bound to these objects show the device name.
        /// </summary>
        public override string ToString()
        {
            return FName;
        }
        #endregion

        #region Properties
        public int Id
        {
            get
            {
                return FId;
            }
        }

        public string Name
        {
            get
            {
                return FName;
            }

        }

        public AudioCapability Capabilities
        {
            get
            {
                return FCapabilities;
            }
        }

        #endregion

    }

    public class IAXAudioDevices : ReadOnlyCollection<IAXAudioDevice>
    {

        private int FInputDevice;

        private int FOutputDevice;

        private int FRingDevice;


        public IAXAudioDevices(IList<IAXAudioDevice> list)
            : base(list)
        {

        }



        #region Public and internal

        /// <summary>
        /// Pushes the current three ids in one native call. Any nonzero result becomes an
        /// IAXMethodException, and the id just stored by the caller stays in its field.
        /// </summary>
        private void SetAudioDevices()
        {
            int n = TorbeNix.Droid.MyApplication.IaxFunctions.Audio_devices_set(FInputDevice, FOutputDevice, FRingDevice);
            if (n != 0)
            {
                throw new IAXMethodException("Set device error!");
            }
        }
        public void SelectInputAudioDevice(int deviceId)
        {
            this.FInputDevice = deviceId;
            this.SetAudioDevices();
        }

        public void SelectOutPutAudioDevice(int deviceId)
        {
            this.FOutputDevice = deviceId;
            this.SetAudioDevices();
        }

        public void SelectRingAudioDevice(int deviceId)
        {
            this.FRingDevice = deviceId;
            this.SetAudioDevices();
        }
        #endregion

        #region Properties
        public int SelectedInputAudioDevice
        {
            get
            {
                return FInputDevice;
            }
            // The internal setters store the id without calling the native layer, unlike the
            // Select methods.
            internal set
            {
                FInputDevice = value;
            }
        }

        public int SelectedOutputAudioDevice
        {
            get
            {
                return FOutputDevice;
            }
            internal set
            {
                FOutputDevice = value;
            }
        }

        public int SelectedRingAudioDevice
        {
            get
            {
                return FRingDevice;
            }
            internal set
            {
                FRingDevice = value;
            }
        }


        #endregion



    }
}
