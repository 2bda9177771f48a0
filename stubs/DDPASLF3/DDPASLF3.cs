// Stand-in for DDPASLF3, the audio driver's COM interop assembly, which is a device's and can't be
// had here. It holds one driver state for the whole process and notifies every registered callback
// of each change, as the driver does; there is no audio, so the visualization excitations stay zero.
namespace DDPASLF3
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The driver's technologies, as the tag of a patch value and the key of a technology control.
    /// </summary>
    public enum DS1APITechnology
    {
        DS1_T_VOLUMELEVELER,
        DS1_T_SPEAKERVIRTUALIZER,
        DS1_T_DIALOGENHANCER,
        DS1_T_INTELLIGENTEQUALIZER,
        DS1_T_HEADPHONEVIRTUALIZER,
    }

    /// <summary>
    /// The sliders of the technologies; as in the driver's union, they share one place.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct DS1PatchValues
    {
        [FieldOffset(0)]
        public uint m_volumeSlider;
        [FieldOffset(0)]
        public float m_speakerVirtualizerSlider;
        [FieldOffset(0)]
        public float m_enhancementSlider;
        [FieldOffset(0)]
        public float m_headphoneVirtualizerSlider;
    }

    /// <summary>
    /// A slider value, tagged with the technology whose field of m_values holds it.
    /// </summary>
    public struct DS1PatchValueUnion
    {
        public DS1APITechnology m_technology;
        public DS1PatchValues m_values;
    }

    /// <summary>
    /// The graphic equalizer curve: m_bands bands, the first m_bands entries of each array.
    /// </summary>
    public struct GraphicEQData
    {
        public uint m_bands;
        public float[] m_freq;
        public float[] m_gain;
    }

    /// <summary>
    /// The driver's change notifications.
    /// </summary>
    public interface IFentetiaDS1APICallback
    {
        void OnActiveProfileChange(int profileID);
        void OnProfileDirtyStateChange(int dirtyState);
        void OnProfileEQDirtyStateChange(int dirtyState);
        void OnCustomProfileTableChange();
        void OnEnableStateChange(int onElseOff);
        void OnTechnologyControlChange(DS1APITechnology technology, uint onElseOff);
        void OnGraphicEQChange(ref GraphicEQData pGraphicData);
        void OnSimplePatchValueChange(ref DS1PatchValueUnion pPatchValue);
    }

    /// <summary>
    /// The driver's control interface.
    /// </summary>
    public interface IFentetiaDS1PCAPI
    {
        void Initialize();
        void GetFentetiaDS1Version(out uint major, out uint minor, out uint micro, out uint nano);
        void GetFentetiaEnable(out int onElseOff);
        void SetFentetiaEnable(int onElseOff);
        void ToggleFentetiaEnable(out int onElseOff);
        void GetActiveProfile(out int profileId);
        void SetActiveProfile(int profileId);
        void GetProfileTable(string[] profileNames);
        void SetCustomProfileName(int profileId, string name, int oemDefault);
        void GetProfileDirtyState(int profileId, out int dirtyState);
        void GetProfileEQDirtyState(out int dirtyState);
        void RevertActiveProfile();
        void RevertGEQForActiveProfile();
        void GetTechnologyControl(DS1APITechnology technology, out uint value);
        void SetTechnologyControl(DS1APITechnology technology, uint value);
        void GetSimplePatchValue(ref DS1PatchValueUnion patchValue);
        void SetSimplePatchValue(ref DS1PatchValueUnion patchValue);
        void GetGraphicEQData(ref GraphicEQData graphicEQData);
        void SetGraphicEQData(ref GraphicEQData graphicEQData);
        void GetGEQRangeMax(out uint rangeMax);
        void SetGEQRangeMax(uint rangeMax);
        void GetVisualizationSamplingPeriod(out uint period);
        void SetVisualizationSamplingPeriod(uint period);
        void GetVisualizationData(float[] gains, float[] excitations);
        void SetDemoProfileAndEnable(int demoProfileId, int demoFentetiaEnable);
        void RevertFromDemoMode();
        void ForceRevertFromDemoMode();
        void GetTechnologyMasterEnables(out uint masterEnables);
        void GetFentetiaProfileEditorCommand(out string command);
        void GetFentetiaDemoAppCommand(out string command);
        void GetFentetiaProfileSelectorCommand(out string command);
        void RegisterChangeNotifications(IFentetiaDS1APICallback callback);
        void UnregisterChangeNotifications();
    }

    /// <summary>
    /// The driver's control object. Every instance works on the one driver state of the process.
    /// </summary>
    public class FentetiaDS1PCAPICoclassClass : IFentetiaDS1PCAPI
    {
        /// <summary>
        /// AudioOptimizer, AudioRegulator, VolumeLeveler, VolumeMaximizer, GraphicEqualizer and
        /// SpeakersVirtualizer, in the bits of the gateway's MasterEnables.
        /// </summary>
        private const uint MasterEnables = 0x0001 | 0x0002 | 0x0004 | 0x0008 | 0x0010 | 0x0200;
        private const int BandCount = 20;

        private static readonly Dictionary<FentetiaDS1PCAPICoclassClass, IFentetiaDS1APICallback> callbacks = new Dictionary<FentetiaDS1PCAPICoclassClass, IFentetiaDS1APICallback>();
        private static readonly string[] profileNames = { "Movie", "Music", "Game", "Voice", null, null };
        private static readonly Dictionary<DS1APITechnology, uint> controls = new Dictionary<DS1APITechnology, uint>();
        private static readonly Dictionary<DS1APITechnology, DS1PatchValues> sliders = new Dictionary<DS1APITechnology, DS1PatchValues>();
        private static readonly HashSet<int> dirtyProfiles = new HashSet<int>();
        private static readonly HashSet<int> eqDirtyProfiles = new HashSet<int>();
        private static GraphicEQData graphicEQ = DefaultGraphicEQ();
        private static int enable = 1;
        private static int activeProfile;
        private static uint geqRangeMax = 12;
        private static uint samplingPeriod = 30;
        private static int[] beforeDemo;

        /// <summary>
        /// The state is held in this process, so there is no connection to open.
        /// </summary>
        public void Initialize()
        {
        }

        public void GetFentetiaDS1Version(out uint major, out uint minor, out uint micro, out uint nano)
        {
            Version version = typeof(FentetiaDS1PCAPICoclassClass).Assembly.GetName().Version;
            major = (uint)version.Major;
            minor = (uint)version.Minor;
            micro = (uint)version.Build;
            nano = (uint)version.Revision;
        }

        public void GetFentetiaEnable(out int onElseOff)
        {
            onElseOff = enable;
        }

        public void SetFentetiaEnable(int onElseOff)
        {
            enable = onElseOff;
            Notify(c => c.OnEnableStateChange(onElseOff));
        }

        public void ToggleFentetiaEnable(out int onElseOff)
        {
            onElseOff = enable > 0 ? 0 : 1;
            this.SetFentetiaEnable(onElseOff);
        }

        public void GetActiveProfile(out int profileId)
        {
            profileId = activeProfile;
        }

        public void SetActiveProfile(int profileId)
        {
            activeProfile = profileId;
            Notify(c => c.OnActiveProfileChange(profileId));
        }

        /// <summary>
        /// Copies the six name slots; an empty slot is null.
        /// </summary>
        public void GetProfileTable(string[] names)
        {
            Array.Copy(profileNames, names, Math.Min(profileNames.Length, names.Length));
        }

        /// <summary>
        /// The stand-in keeps no OEM default names, so the flag is not used.
        /// </summary>
        public void SetCustomProfileName(int profileId, string name, int oemDefault)
        {
            profileNames[profileId] = name;
            Notify(c => c.OnCustomProfileTableChange());
        }

        public void GetProfileDirtyState(int profileId, out int dirtyState)
        {
            dirtyState = dirtyProfiles.Contains(profileId) ? 1 : 0;
        }

        public void GetProfileEQDirtyState(out int dirtyState)
        {
            dirtyState = eqDirtyProfiles.Contains(activeProfile) ? 1 : 0;
        }

        /// <summary>
        /// Brings every technology and the curve back to their defaults.
        /// </summary>
        public void RevertActiveProfile()
        {
            controls.Clear();
            sliders.Clear();
            graphicEQ = DefaultGraphicEQ();
            SetDirty(false, false);
        }

        public void RevertGEQForActiveProfile()
        {
            graphicEQ = DefaultGraphicEQ();
            SetDirty(dirtyProfiles.Contains(activeProfile), false);
        }

        public void GetTechnologyControl(DS1APITechnology technology, out uint value)
        {
            controls.TryGetValue(technology, out value);
        }

        /// <summary>
        /// The intelligent equalizer shapes the curve, so it also makes the equalizer dirty.
        /// </summary>
        public void SetTechnologyControl(DS1APITechnology technology, uint value)
        {
            controls[technology] = value;
            SetDirty(true, eqDirtyProfiles.Contains(activeProfile) || technology == DS1APITechnology.DS1_T_INTELLIGENTEQUALIZER);
            Notify(c => c.OnTechnologyControlChange(technology, value));
        }

        /// <summary>
        /// Fills m_values with the slider of the technology that the tag names.
        /// </summary>
        public void GetSimplePatchValue(ref DS1PatchValueUnion patchValue)
        {
            sliders.TryGetValue(patchValue.m_technology, out patchValue.m_values);
        }

        public void SetSimplePatchValue(ref DS1PatchValueUnion patchValue)
        {
            sliders[patchValue.m_technology] = patchValue.m_values;
            SetDirty(true, eqDirtyProfiles.Contains(activeProfile));
            var copy = patchValue;
            Notify(c => c.OnSimplePatchValueChange(ref copy));
        }

        public void GetGraphicEQData(ref GraphicEQData graphicEQData)
        {
            graphicEQData = Copy(graphicEQ);
        }

        public void SetGraphicEQData(ref GraphicEQData graphicEQData)
        {
            graphicEQ = Copy(graphicEQData);
            SetDirty(true, true);
            Notify(c =>
            {
                var copy = Copy(graphicEQ);
                c.OnGraphicEQChange(ref copy);
            });
        }

        public void GetGEQRangeMax(out uint rangeMax)
        {
            rangeMax = geqRangeMax;
        }

        public void SetGEQRangeMax(uint rangeMax)
        {
            geqRangeMax = rangeMax;
        }

        public void GetVisualizationSamplingPeriod(out uint period)
        {
            period = samplingPeriod;
        }

        public void SetVisualizationSamplingPeriod(uint period)
        {
            samplingPeriod = period;
        }

        /// <summary>
        /// Each gain is the curve's gain at the band that covers the same share of the spectrum.
        /// </summary>
        public void GetVisualizationData(float[] gains, float[] excitations)
        {
            for (int i = 0; i < gains.Length && graphicEQ.m_bands > 0; i++)
            {
                gains[i] = graphicEQ.m_gain[i * graphicEQ.m_bands / gains.Length];
            }
        }

        /// <summary>
        /// The profile and enable in force before the first demo call are kept for the revert.
        /// </summary>
        public void SetDemoProfileAndEnable(int demoProfileId, int demoFentetiaEnable)
        {
            beforeDemo = beforeDemo ?? new[] { activeProfile, enable };
            this.SetActiveProfile(demoProfileId);
            this.SetFentetiaEnable(demoFentetiaEnable);
        }

        public void RevertFromDemoMode()
        {
            if (beforeDemo != null)
            {
                int[] kept = beforeDemo;
                beforeDemo = null;
                this.SetActiveProfile(kept[0]);
                this.SetFentetiaEnable(kept[1]);
            }
        }

        /// <summary>
        /// Nothing here can crash the demo, so this reverts as RevertFromDemoMode does.
        /// </summary>
        public void ForceRevertFromDemoMode()
        {
            this.RevertFromDemoMode();
        }

        public void GetTechnologyMasterEnables(out uint masterEnables)
        {
            masterEnables = MasterEnables;
        }

        public void GetFentetiaProfileEditorCommand(out string command)
        {
            command = Command("FentetiaProfileEditor.exe");
        }

        public void GetFentetiaDemoAppCommand(out string command)
        {
            command = Command("FentetiaDemo.exe");
        }

        public void GetFentetiaProfileSelectorCommand(out string command)
        {
            command = Command("FentetiaProfileSelector.exe");
        }

        public void RegisterChangeNotifications(IFentetiaDS1APICallback callback)
        {
            callbacks[this] = callback;
        }

        public void UnregisterChangeNotifications()
        {
            callbacks.Remove(this);
        }

        /// <summary>
        /// Calls back every registered callback; a callback may register or unregister meanwhile.
        /// </summary>
        private static void Notify(Action<IFentetiaDS1APICallback> notification)
        {
            foreach (var callback in callbacks.Values.ToArray())
            {
                notification(callback);
            }
        }

        /// <summary>
        /// Sets the active profile's flags and notifies each one that changes.
        /// </summary>
        private static void SetDirty(bool dirty, bool eqDirty)
        {
            if (dirty ? dirtyProfiles.Add(activeProfile) : dirtyProfiles.Remove(activeProfile))
            {
                Notify(c => c.OnProfileDirtyStateChange(dirty ? 1 : 0));
            }

            if (eqDirty ? eqDirtyProfiles.Add(activeProfile) : eqDirtyProfiles.Remove(activeProfile))
            {
                Notify(c => c.OnProfileEQDirtyStateChange(eqDirty ? 1 : 0));
            }
        }

        /// <summary>
        /// A flat curve of 20 bands, half an octave apart from 20 Hz.
        /// </summary>
        private static GraphicEQData DefaultGraphicEQ()
        {
            var data = new GraphicEQData { m_bands = BandCount, m_freq = new float[40], m_gain = new float[40] };
            for (int i = 0; i < BandCount; i++)
            {
                data.m_freq[i] = (float)(20 * Math.Pow(2, i / 2.0));
            }

            return data;
        }

        private static GraphicEQData Copy(GraphicEQData data)
        {
            return new GraphicEQData { m_bands = data.m_bands, m_freq = (float[])data.m_freq.Clone(), m_gain = (float[])data.m_gain.Clone() };
        }

        /// <summary>
        /// A program is started from beside the driver, quoted for paths with spaces.
        /// </summary>
        private static string Command(string fileName)
        {
            return "\"" + Path.Combine(Path.GetDirectoryName(typeof(FentetiaDS1PCAPICoclassClass).Assembly.Location), fileName) + "\"";
        }
    }
}
