/*
 * Exposes the audio driver's interop object as typed properties, methods and .NET events. Most
 * members forward straight to the interop object and convert its int and uint flags to bool, and
 * its band arrays to EqualizerValue arrays. Initialize has to run first to create that object;
 * Version is the only other member that creates it on demand. Subscribing to any change event
 * registers one nested callback with the driver. Removing the last handler unregisters it, and the
 * callback turns driver notifications into the matching events. Every event goes through a shield
 * that reports handler exceptions via NotificationUnhandledException, and some setters raise
 * events themselves instead of waiting for the driver.
 */
namespace Fentetia.Interop
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;

    using DDPASLF3;

    public class FentetiaGateway : IDisposable, IFentetiaGateway
    {
        /// <summary>
        /// Backing delegates for the custom events below. Each starts null, and HasSubscribers
        /// checks all eighteen together to decide whether the driver callback is still needed.
        /// </summary>
        private EventHandler<EnableStateChangedEventArgs> enableStateChanged;
        private EventHandler<IEQStateChangedEventArgs> iEQStateChanged;
        private EventHandler<GraphicEqualizerChangedEventArgs> graphicEqualizerChanged;
        private EventHandler<ActiveProfileChangedEventArgs> activeProfileChanged;
        private EventHandler<ProfileDirtyStateChangedEventArgs> profileDirtyStateChanged;
        private EventHandler<ProfileEQDirtyStateChangedEventArgs> profileEQDirtyStateChanged;
        private EventHandler customProfilesChanged;
        private EventHandler<VolumeLevelerChangedEventArgs> volumeLevelerChanged;
        private EventHandler<SurroundVirtualizerChangedEventArgs> speakersSurroundVirtualizerChanged;
        private EventHandler<SurroundVirtualizerChangedEventArgs> headphonesSurroundVirtualizerChanged;
        private EventHandler<DialogEnhancerChangedEventArgs> dialogEnhancerChanged;
        private EventHandler<IntelligentEqualizerChangedEventArgs> intelligentEqualizerChanged;
        private EventHandler<EnableStateChangedEventArgs> isVolumeLevelerEnabledChanged;
        private EventHandler<EnableStateChangedEventArgs> isSpeakersSurroundVirtualizerEnabledChanged;
        private EventHandler<EnableStateChangedEventArgs> isHeadphonesSurroundVirtualizerEnabledChanged;
        private EventHandler<EnableStateChangedEventArgs> isDialogEnhancerEnabledChanged;
        private EventHandler<IEQStateChangedEventArgs> isIntelligentEqualizerEnabledChanged;
        private EventHandler<EnableStateChangedEventArgs> isGraphicEqualizerEnabledChanged;

        /// <summary>
        /// Created by EnsureInteropCreated and set back to null by Dispose; members that use it
        /// directly throw NullReferenceException while it is null.
        /// </summary>
        private IFentetiaDS1PCAPI asl;
        /// <summary>
        /// Set when EnsureCallbackSubscription registers with the driver and cleared when
        /// UnsubscribeCallbackIfNoObservers unregisters; this null check is what keeps registration
        /// to a single callback at a time.
        /// </summary>
        private FentetiaApiCallback fentetiaApiCallback;

        /// <summary>
        /// True while any of the eighteen change events has a handler.
        /// NotificationUnhandledException is not counted, so its handlers alone do not keep the
        /// driver callback registered. A subclass override changes when unregistering happens.
        /// </summary>
        protected virtual bool HasSubscribers() {
            return (enableStateChanged != null)
                || (iEQStateChanged != null)
                || (graphicEqualizerChanged != null)
                || (activeProfileChanged != null)
                || (profileDirtyStateChanged != null)
                || (profileEQDirtyStateChanged != null)
                || (customProfilesChanged != null)
                || (volumeLevelerChanged != null)
                || (speakersSurroundVirtualizerChanged != null)
                || (headphonesSurroundVirtualizerChanged != null)
                || (dialogEnhancerChanged != null)
                || (intelligentEqualizerChanged != null)
                || (isVolumeLevelerEnabledChanged != null)
                || (isSpeakersSurroundVirtualizerEnabledChanged != null)
                || (isHeadphonesSurroundVirtualizerEnabledChanged != null)
                || (isDialogEnhancerEnabledChanged != null)
                || (isIntelligentEqualizerEnabledChanged != null)
                || (isGraphicEqualizerEnabledChanged != null);
        }

        /// <summary>
        /// Every event below follows this pattern: add registers the driver callback first and
        /// stores the handler only if that succeeds, and remove drops the handler and then
        /// unregisters once no change event has a handler left. Subscribing before Initialize
        /// throws, because registration calls into an interop object that does not exist yet.
        /// </summary>
        public event EventHandler<EnableStateChangedEventArgs> EnableStateChanged
        { 
            add 
            {
                this.EnsureCallbackSubscription();
                this.enableStateChanged += value; 
            }
            remove
            { 
                this.enableStateChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            } 
        }
        /// <summary>
        /// Raised only from the intelligent equalizer case of the driver callback; the
        /// IntelligentEqualizer setter does not raise it.
        /// </summary>
        public event EventHandler<IEQStateChangedEventArgs> IEQStateChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.iEQStateChanged += value;
            }
            remove
            {
                this.iEQStateChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        /// <summary>
        /// Raised from three places: OnGraphicEQChange, the intelligent equalizer case of
        /// OnTechnologyControlChange, and the IntelligentEqualizer setter, which each read or
        /// convert the current curve.
        /// </summary>
        public event EventHandler<GraphicEqualizerChangedEventArgs> GraphicEqualizerChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.graphicEqualizerChanged += value;
            }
            remove
            {
                this.graphicEqualizerChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        public event EventHandler<ActiveProfileChangedEventArgs> ActiveProfileChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.activeProfileChanged += value;
            }
            remove
            { 
                this.activeProfileChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }

        /// <summary>
        /// Raised with the driver's own state by OnProfileDirtyStateChange, and raised with true
        /// directly by each technology enable setter and by the IntelligentEqualizer setter.
        /// </summary>
        public event EventHandler<ProfileDirtyStateChangedEventArgs> ProfileDirtyStateChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.profileDirtyStateChanged += value;
            }
            remove
            {
                this.profileDirtyStateChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        public event EventHandler<ProfileEQDirtyStateChangedEventArgs> ProfileEQDirtyStateChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.profileEQDirtyStateChanged += value;
            }
            remove
            {
                this.profileEQDirtyStateChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        /// <summary>
        /// Raised locally by CreateCustomProfile and DeleteCustomProfile, and by the callback's
        /// OnCustomProfileTableChange.
        /// </summary>
        public event EventHandler CustomProfilesChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.customProfilesChanged += value;
            }
            remove
            {
                this.customProfilesChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        /// <summary>
        /// Carries the volume slider cast to int, raised only from OnSimplePatchValueChange; the
        /// VolumeLeveler setter raises nothing.
        /// </summary>
        public event EventHandler<VolumeLevelerChangedEventArgs> VolumeLevelerChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.volumeLevelerChanged += value;
            }
            remove
            {
                this.volumeLevelerChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        public event EventHandler<SurroundVirtualizerChangedEventArgs> SpeakersSurroundVirtualizerChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.speakersSurroundVirtualizerChanged += value;
            }
            remove
            {
                this.speakersSurroundVirtualizerChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        public event EventHandler<SurroundVirtualizerChangedEventArgs> HeadphonesSurroundVirtualizerChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.headphonesSurroundVirtualizerChanged += value;
            }
            remove
            {
                this.headphonesSurroundVirtualizerChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        public event EventHandler<DialogEnhancerChangedEventArgs> DialogEnhancerChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.dialogEnhancerChanged += value;
            }
            remove
            {
                this.dialogEnhancerChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        public event EventHandler<IntelligentEqualizerChangedEventArgs> IntelligentEqualizerChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.intelligentEqualizerChanged += value;
            }
            remove
            {
                this.intelligentEqualizerChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        /// <summary>
        /// The Is...EnabledChanged events are raised only from OnTechnologyControlChange; the
        /// matching enable setters raise ProfileDirtyStateChanged instead.
        /// </summary>
        public event EventHandler<EnableStateChangedEventArgs> IsVolumeLevelerEnabledChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.isVolumeLevelerEnabledChanged += value;
            }
            remove
            {
                this.isVolumeLevelerEnabledChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        public event EventHandler<EnableStateChangedEventArgs> IsSpeakersSurroundVirtualizerEnabledChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.isSpeakersSurroundVirtualizerEnabledChanged += value;
            }
            remove
            {
                this.isSpeakersSurroundVirtualizerEnabledChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        public event EventHandler<EnableStateChangedEventArgs> IsHeadphonesSurroundVirtualizerEnabledChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.isHeadphonesSurroundVirtualizerEnabledChanged += value;
            }
            remove
            {
                this.isHeadphonesSurroundVirtualizerEnabledChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        public event EventHandler<EnableStateChangedEventArgs> IsDialogEnhancerEnabledChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.isDialogEnhancerEnabledChanged += value;
            }
            remove
            {
                this.isDialogEnhancerEnabledChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        /// <summary>
        /// Unlike the other Is...EnabledChanged events, this one carries the raw int control value
        /// rather than a bool; both the driver callback and the IntelligentEqualizer setter raise
        /// it.
        /// </summary>
        public event EventHandler<IEQStateChangedEventArgs> IsIntelligentEqualizerEnabledChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.isIntelligentEqualizerEnabledChanged += value;
            }
            remove
            {
                this.isIntelligentEqualizerEnabledChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }
        /// <summary>
        /// Raised only from the intelligent equalizer case of OnTechnologyControlChange, with a
        /// bool that is true for any nonzero value.
        /// </summary>
        public event EventHandler<EnableStateChangedEventArgs> IsGraphicEqualizerEnabledChanged 
        {
            add
            {
                this.EnsureCallbackSubscription();
                this.isGraphicEqualizerEnabledChanged += value;
            }
            remove
            {
                this.isGraphicEqualizerEnabledChanged -= value;
                this.UnsubscribeCallbackIfNoObservers();
            }
        }

        /// <summary>
        /// Has to be called before any member other than Version or Dispose. It only creates the
        /// interop object if there is none, so a second call reuses the same object and just calls
        /// its Initialize again.
        /// </summary>
        public void Initialize()
        {
            EnsureInteropCreated();
            asl.Initialize();
        }

        /// <summary>
        /// Lazily creates the interop object; Initialize and the Version getter are its only
        /// callers.
        /// </summary>
        private void EnsureInteropCreated()
        {
            if (this.asl == null)
            {
                this.asl = new FentetiaDS1PCAPICoclassClass();
            }
        }

        public bool IsFentetiaEnabled
        {
            get
            {
                int result;
                asl.GetFentetiaEnable(out result);
                // Any positive driver value reads as enabled, and zero or negative as disabled;
                // the setter sends 1 or 0.
                return result > 0;
            }
            set
            {
                asl.SetFentetiaEnable(value ? 1 : 0);
            }
        }

        // Represents the active profile object of the associated FentetiaAPI object.
        public int ActiveProfile
        {
            // Passes the driver's profile id through unchanged. IsProfileDirty and IsInDemoMode
            // read this, so each of them costs a driver call.
            get
            {
                int result;
                asl.GetActiveProfile(out result);
                return result;
            }
            set
            {
                // No event is raised here; ActiveProfileChanged comes only from the driver's
                // OnActiveProfileChange.
                asl.SetActiveProfile(value);
            }
        }

        // Reports whether the active profile has been modified from its OEM default values.
        public bool IsProfileDirty
        {
            get
            {
                // Makes two driver calls, first reading ActiveProfile and then the dirty state of
                // that id; a positive result means dirty.
                int result;
                asl.GetProfileDirtyState(this.ActiveProfile, out result);
                return result > 0;
            }
        }

        /// <summary>
        /// Same dirty-state query as IsProfileDirty, but for any id and without reading the active
        /// profile first.
        /// </summary>
        public bool IsProfileIdDirty(int profileId) 
        {
            int result;
            asl.GetProfileDirtyState(profileId, out result);
            return result > 0;       
        }

        // Reports whether the active profile's custom equalizer (if there is one) has been 
        // modified from its OEM default GEQ table values.
        public bool IsEQDirty
        {
            get
            {
                // Takes no profile id, unlike GetProfileDirtyState. The IntelligentEqualizer
                // setter calls this to fill ProfileEQDirtyStateChanged.
                int result;
                asl.GetProfileEQDirtyState(out result);
                return result > 0;
            }
        }

        // Gets or sets the value of simple-parameter patch value 0, treated in the brand-parameter patch representation as volume leveler amount.
        public void ClearVolumeLeveler()
        {
            // Dropping the cached level makes the next VolumeLeveler read take the driver's
            // current slider value instead of the last value this instance wrote or read.
            this.volumeLevel = null;
        }

        /// <summary>
        /// Cache for VolumeLeveler, null until the first read or write. Once set, reads return it
        /// rather than the driver's value, so slider changes made elsewhere are not seen until
        /// ClearVolumeLeveler.
        /// </summary>
        float? volumeLevel;
        public float VolumeLeveler
        {
            get
            {
                // The driver is queried on every read, but its slider value is used only when the
                // cache is empty.
                var patchValue = new DS1PatchValueUnion {
                    m_technology = DS1APITechnology.DS1_T_VOLUMELEVELER
                };
                this.asl.GetSimplePatchValue(ref patchValue);
                if (this.volumeLevel == null)
                    this.volumeLevel = Convert.ToSingle(patchValue.m_values.m_volumeSlider);
                return this.volumeLevel.Value;
            }
            set
            {
                // The cache keeps the full float while the driver receives it truncated to uint.
                // Setting 7.9 sends 7, yet later reads return 7.9 until ClearVolumeLeveler; the
                // setter raises no event.
                this.volumeLevel = value;
                var patchValue = new DS1PatchValueUnion
                {                    
                    m_technology = DS1APITechnology.DS1_T_VOLUMELEVELER,
                    m_values = { m_volumeSlider = (uint)value } 
                    
                };
                this.asl.SetSimplePatchValue(ref patchValue);
            }
        }

        // Gets or sets whether the volume leveler technology is enabled (True) or bypassed (False).
        public bool IsVolumeLevelerEnabled
        {
            get
            {
                uint result;
                // Any nonzero control value reads as enabled.
                asl.GetTechnologyControl(DS1APITechnology.DS1_T_VOLUMELEVELER, out result);
                return result != 0;
            }
            set
            {
                this.asl.SetTechnologyControl(DS1APITechnology.DS1_T_VOLUMELEVELER, (uint)(value ? 1 : 0));
                // Reports the profile as dirty right after the write, without asking the driver.
                // The per-technology enabled event is left to the driver callback; the other
                // enable setters below follow the same pattern.
                this.RaiseShieldedEvent(this.profileDirtyStateChanged, new ProfileDirtyStateChangedEventArgs(true));
            }
        }

        // Gets or sets the value of simple-parameter patch value 0, treated in the brand-parameter patch representation as speaker virtualizer amount.
        public float SpeakersSurroundVirtualizer
        {
            get
            {
                // The m_technology tag tells the driver which value to fill or apply, and only the
                // matching m_values field is read back.
                var patchValue = new DS1PatchValueUnion { m_technology = DS1APITechnology.DS1_T_SPEAKERVIRTUALIZER };
                this.asl.GetSimplePatchValue(ref patchValue);
                return patchValue.m_values.m_speakerVirtualizerSlider;                
            }
            set
            {
                // Only the tag and the speaker slider are set, and other m_values fields keep
                // their defaults. Like the other slider setters, this raises no event; change
                // events for sliders come only through OnSimplePatchValueChange.
                var patchValue = new DS1PatchValueUnion
                {
                    m_technology = DS1APITechnology.DS1_T_SPEAKERVIRTUALIZER,
                    m_values = { m_speakerVirtualizerSlider = value}
                };
                this.asl.SetSimplePatchValue(ref patchValue);
            }
        }
        public bool IsSpeakersSurroundVirtualizerEnabled
        {
            get
            {
                uint result;
                asl.GetTechnologyControl(DS1APITechnology.DS1_T_SPEAKERVIRTUALIZER, out result);
                return result != 0;
            }
            set
            {
                this.asl.SetTechnologyControl(DS1APITechnology.DS1_T_SPEAKERVIRTUALIZER, (uint)(value ? 1 : 0));
                // Same dirty-report pattern as the volume leveler enable setter.
                this.RaiseShieldedEvent(this.profileDirtyStateChanged, new ProfileDirtyStateChangedEventArgs(true));
            }
        }

        // Gets or sets the value of simple-parameter patch value 0, treated in the brand-parameter patch representation as headphone virtualizer amount.
        public float HeadphonesSurroundVirtualizer
        {
            get
            {
                // Same tag-and-field pattern as SpeakersSurroundVirtualizer, using the headphone
                // slider field.
                var patchValue = new DS1PatchValueUnion { m_technology = DS1APITechnology.DS1_T_HEADPHONEVIRTUALIZER };
                this.asl.GetSimplePatchValue(ref patchValue);
                return patchValue.m_values.m_headphoneVirtualizerSlider;
            }
            set
            {
                var patchValue = new DS1PatchValueUnion
                {
                    m_technology = DS1APITechnology.DS1_T_HEADPHONEVIRTUALIZER,
                    m_values = { m_headphoneVirtualizerSlider = value}
                };
                this.asl.SetSimplePatchValue(ref patchValue);
            }
        }
        public bool IsHeadphonesSurroundVirtualizerEnabled
        {
            get
            {
                uint result;
                asl.GetTechnologyControl(DS1APITechnology.DS1_T_HEADPHONEVIRTUALIZER, out result);
                return result != 0;
            }
            set
            {
                this.asl.SetTechnologyControl(DS1APITechnology.DS1_T_HEADPHONEVIRTUALIZER, (uint)(value ? 1 : 0));
                this.RaiseShieldedEvent(this.profileDirtyStateChanged, new ProfileDirtyStateChangedEventArgs(true));
            }
        }

        // Gets or sets the value of simple-parameter patch value 1, treated in the brand-parameter patch representation as dialog enhancer amount.
        public float DialogEnhancer
        {
            get
            {
                // Same tag-and-field pattern, reading and writing the enhancement slider field.
                var patchValue = new DS1PatchValueUnion { m_technology = DS1APITechnology.DS1_T_DIALOGENHANCER };
                this.asl.GetSimplePatchValue(ref patchValue);
                return patchValue.m_values.m_enhancementSlider;
            }
            set
            {
                var patchValue = new DS1PatchValueUnion
                {
                    m_technology = DS1APITechnology.DS1_T_DIALOGENHANCER,
                    m_values = { m_enhancementSlider = value}
                };
                this.asl.SetSimplePatchValue(ref patchValue);
            }
        }
        public bool IsDialogEnhancerEnabled
        {
            get
            {
                uint result;
                asl.GetTechnologyControl(DS1APITechnology.DS1_T_DIALOGENHANCER, out result);
                return result != 0;
            }
            set
            {
                this.asl.SetTechnologyControl(DS1APITechnology.DS1_T_DIALOGENHANCER, (uint)(value ? 1 : 0));
                this.RaiseShieldedEvent(this.profileDirtyStateChanged, new ProfileDirtyStateChangedEventArgs(true));
            }
        }

        // Gets or sets the integer value of the intelligent equalizer technology control.
        public int IntelligentEqualizer
        {
            get
            {
                // Returns the raw control value cast to int, so values other than 0 and 1 pass
                // through, while IsIntelligentEqualizerEnabled collapses them to a bool.
                uint result;
                asl.GetTechnologyControl(DS1APITechnology.DS1_T_INTELLIGENTEQUALIZER, out result);
                return (int)result;
            }
            set
            {
                asl.SetTechnologyControl(DS1APITechnology.DS1_T_INTELLIGENTEQUALIZER, (uint)value);
                var eQData = new EqualizerValue[20];
                // Reads the resulting curve back from the driver after the write so the graphic
                // equalizer event below can carry it.
                eQData = this.GetGraphicEqualizer();

                // Raised in this order: the enable change with the raw value, profile dirty as
                // true, EQ dirty queried through IsEQDirty, then the curve read above. Each raise
                // is shielded, so a throwing handler does not stop the later ones.
                this.RaiseShieldedEvent<IEQStateChangedEventArgs>(isIntelligentEqualizerEnabledChanged, new IEQStateChangedEventArgs(value));
                this.RaiseShieldedEvent<ProfileDirtyStateChangedEventArgs>(profileDirtyStateChanged, new ProfileDirtyStateChangedEventArgs(true));
                this.RaiseShieldedEvent<ProfileEQDirtyStateChangedEventArgs>(profileEQDirtyStateChanged, new ProfileEQDirtyStateChangedEventArgs(this.IsEQDirty));
                this.RaiseShieldedEvent<GraphicEqualizerChangedEventArgs>(graphicEqualizerChanged, new GraphicEqualizerChangedEventArgs(eQData));
            }
        }
        public bool IsIntelligentEqualizerEnabled
        {
            get
            {
                uint result;
                asl.GetTechnologyControl(DS1APITechnology.DS1_T_INTELLIGENTEQUALIZER, out result);
                return result != 0;
            }
            set
            {
                this.asl.SetTechnologyControl(DS1APITechnology.DS1_T_INTELLIGENTEQUALIZER, (uint)(value ? 1 : 0));
                // Same dirty-report pattern as the other enable setters.
                this.RaiseShieldedEvent(this.profileDirtyStateChanged, new ProfileDirtyStateChangedEventArgs(true));
            }
        }
        public bool IsGraphicEqualizerEnabled
        {
            get
            {
                uint result;
                asl.GetTechnologyControl(DS1APITechnology.DS1_T_INTELLIGENTEQUALIZER, out result);
                return result != 0;
            }
            set
            {
                // The write happens only when the master enable mask equals exactly these six
                // flags. A mask with any extra or missing flag, such as GraphicEqualizer alone,
                // makes the set do nothing, with no error and no event.
                MasterEnables masterEnables = GetTechnologyMasterEnables();

                if (masterEnables == (MasterEnables.AudioOptimizer | 
                                      MasterEnables.AudioRegulator | 
                                      MasterEnables.VolumeLeveler | 
                                      MasterEnables.VolumeMaximizer |
                                      MasterEnables.GraphicEqualizer |
                                      MasterEnables.SpeakersVirtualizer))
                {
                    this.asl.SetTechnologyControl(DS1APITechnology.DS1_T_INTELLIGENTEQUALIZER, (uint)(value ? 1 : 0));
                    this.RaiseShieldedEvent(profileDirtyStateChanged, new ProfileDirtyStateChangedEventArgs(true));
                }
            }
        }

        // Visualization properties
        public int VisualizationSamplingPeriod
        {
            get
            {
                // Converts the driver's uint to int; GetVisualizationSamplingPeriod is a method
                // form of this same read.
                uint result;
                asl.GetVisualizationSamplingPeriod(out result);
                return (int)result;
            }
            set
            {
                uint uvalue = (uint)value;
                asl.SetVisualizationSamplingPeriod(uvalue);
            }
        }
        public int GetVisualizationSamplingPeriod()
        {
            return this.VisualizationSamplingPeriod;
        }

        // Visualization API
        public VisualizationData GetVisualizationData()
        {
            // Empty() starts with null arrays. Reading Gains and Excitations on this local
            // allocates two 20-element arrays and stores them in result, so the arrays the driver
            // fills are the ones returned.
            var result = VisualizationData.Empty();
            this.asl.GetVisualizationData(result.Gains, result.Excitations);
            return result;
        }

        // Master enable control
        public bool ToggleFentetiaEnable()
        {
            // Returns true when the value the driver reports back is positive; no event is raised
            // here.
            int result;
            asl.ToggleFentetiaEnable(out result);
            return result > 0;
        }

        // Version Info
        public Version Version
        {
            get
            {
                // Besides Initialize, the only member that creates the interop object on demand,
                // so the version can be read before Initialize.
                this.EnsureInteropCreated();
                uint major, minor, micro, nano;
                asl.GetFentetiaDS1Version(out major, out minor, out micro, out nano);
                // Parts 1, 2, 3 and 4 from the driver give Version 1.2.3.4.
                return new Version((int)major, (int)minor, (int)micro, (int)nano);
            }
        }

        // Profile selection
        public ProfileInfo[] GetProfiles()
        {
            // The driver fills a fixed table of six names; slots that stay null are skipped below.
            var profileNames = new string[6];
            this.asl.GetProfileTable(profileNames);
            var profileList = new List<ProfileInfo>();

            for (var j = 0; j < profileNames.Length; j++)
            {
                if (profileNames[j] != null)
                {
                    // Ids are table slot indexes, not positions in the returned array: names only
                    // in slots 0, 1 and 3 give ids 0, 1 and 3.
                    profileList.Add(new ProfileInfo { Id = j, Name = profileNames[j] });
                }
            }

            return profileList.ToArray();
        }

        public void SetCustomProfileName(int profileId, string name)
        {
            // Passes 0 as the third argument, the same as the overload below with OEMDefault
            // false.
            this.asl.SetCustomProfileName(profileId, name, 0);
        }

        public void SetCustomProfileName(int profileId, string name, bool OEMDefault)
        {
            // The flag goes to the driver as 1 or 0.
            int OEMDefaultInt = OEMDefault ? 1 : 0;
            this.asl.SetCustomProfileName(profileId, name, OEMDefaultInt);
        }

        public void CreateCustomProfile(int profileId, string name)
        {
            // Creating a profile just names its slot; CustomProfilesChanged is raised locally
            // right away.
            this.SetCustomProfileName(profileId, name);
            this.RaiseShieldedEvent(customProfilesChanged);
        }

        public void DeleteCustomProfile(int profileId)
        {
            // Deletion sends a null name for the slot, then raises CustomProfilesChanged locally.
            this.SetCustomProfileName(profileId, null);
            this.RaiseShieldedEvent(customProfilesChanged);
        }

        // Demo mode methods
        public void SetDemoProfileAndEnable(int demoProfileId, bool demoFentetiaEnable)
        {
            // The enable flag goes to the driver as 1 or 0.
            this.asl.SetDemoProfileAndEnable(demoProfileId, demoFentetiaEnable ? 1 : 0);
        }
        public void RevertFromDemoMode()
        {
            this.asl.RevertFromDemoMode();
        }
        public void ForceRevertFromDemoMode()
        {
            this.asl.ForceRevertFromDemoMode();
        }
        public void RevertActiveProfile()
        {
            this.asl.RevertActiveProfile();
        }
        public void RevertGEQForActiveProfile()
        {
            this.asl.RevertGEQForActiveProfile();
        }
        public MasterEnables GetTechnologyMasterEnables()
        {
            uint MasterEnablesAsUint;
            this.asl.GetTechnologyMasterEnables(out MasterEnablesAsUint);
            // The raw mask is cast to MasterEnables without validation, so unknown bits are kept
            // and make the exact-match test in IsGraphicEqualizerEnabled fail.
            return (MasterEnables)MasterEnablesAsUint; 
        }

        // Command string for the profile editor application
        public string FentetiaProfileEditorCommand
        {
            get
            {
                string command;
                // Returned exactly as the driver gives it, without quoting or checks; the other
                // two command properties below do the same.
                asl.GetFentetiaProfileEditorCommand(out command);

                return command;
            }
        }

        // Command string for the demo application
        public string FentetiaDemoAppCommand
        {
            get
            {
                string command;
                asl.GetFentetiaDemoAppCommand(out command);

                return command;
            }
        }

        // Command string for the profile selector application
        public string FentetiaSelectorAppCommand
        {
            get
            {
                string command;
                asl.GetFentetiaProfileSelectorCommand(out command);
                return command;
            }
        }

        // Max Range
        public int GEQRangeMax
        {
            get
            {
                uint result;
                // Converts between the driver's uint and int; GetGEQRangeMax is a method form of
                // this read.
                asl.GetGEQRangeMax(out result);
                return (int)result;
            }

            set
            {
                uint uvalue = (uint)value;
                asl.SetGEQRangeMax(uvalue);
            }
        }
        public int GetGEQRangeMax()
        {
            return this.GEQRangeMax;
        }

        // Test for active demo mode profile
        public bool IsInDemoMode
        {
            get
            {
                // Active profile ids above 6 count as demo mode and 6 or below do not, so each
                // call makes one driver read.
                int activeProfile = this.ActiveProfile;
                return (activeProfile > 6);
            }
        }

        public void SetGraphicEqualizer(EqualizerValue[] value) 
        {
            // Throws before any driver call. An empty array is allowed and sends zero bands.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // The driver structure always gets 40-slot frequency and gain arrays, with m_bands set
            // to the input length. For 10 bands, slots 0 to 9 are filled and 10 to 39 stay 0. More
            // than 40 bands make the copy loop throw IndexOutOfRangeException before anything is
            // sent.
            var newEqData = new GraphicEQData {m_bands = (uint)value.Length, m_freq = new float[40],  m_gain = new float[40] };
            for (int i = 0; i < value.Length; ++i)
            {
                newEqData.m_freq[i] = value[i].Frequency;
                newEqData.m_gain[i] = value[i].Gain;
            }

            this.asl.SetGraphicEQData(ref newEqData);
        }
        public EqualizerValue[] GetGraphicEqualizer()
        {
            // Starts from an empty structure that the driver fills by ref; the conversion then
            // relies on the band count it reports.
            var eqData = new GraphicEQData();
            asl.GetGraphicEQData(ref eqData);
            return ToEqualizerValues(ref eqData);
        }

        /// <summary>
        /// Builds one EqualizerValue per reported band, copying frequency and gain from the same
        /// index; m_bands of 0 gives an empty array. It is static so the nested callback can
        /// convert driver data directly.
        /// </summary>
        private static EqualizerValue[] ToEqualizerValues(ref GraphicEQData graphicEQData)
        {
            var eqValues = new EqualizerValue[graphicEQData.m_bands];
            for (var i = 0; i < eqValues.Length; i++)
            {
                eqValues[i].Frequency = graphicEQData.m_freq[i];
                eqValues[i].Gain = graphicEQData.m_gain[i];
            }

            return eqValues;
        }

        private void EnsureCallbackSubscription()
        {
            // The field is set only after RegisterChangeNotifications returns, so if registration
            // throws nothing is recorded and the next subscription tries again.
            if (this.fentetiaApiCallback == null)
            {
                Trace.WriteLine("Registering for Fentetia Change Notifications.");
                var callback = new FentetiaApiCallback(this);
                asl.RegisterChangeNotifications(callback);
                this.fentetiaApiCallback = callback;
            }
        }

        private void UnsubscribeCallbackIfNoObservers()
        {
            // Runs after each removal and unregisters only when a callback exists and no change
            // event has handlers. Clearing the field lets a later subscription register again.
            if (this.fentetiaApiCallback != null && !this.HasSubscribers())
            {
                Trace.WriteLine("Unregistering for Fentetia Change Notifications.");
                asl.UnregisterChangeNotifications();
                this.fentetiaApiCallback = null;
            }
        }

        public event EventHandler<NotificationUnhandledExceptionEventArgs> NotificationUnhandledException;

        /// <summary>
        /// Copies the delegate to a local before the null check so an unsubscribe between check and
        /// call cannot null it. Exceptions from these handlers are not caught here and propagate to
        /// whatever raised the original event, including driver callbacks.
        /// </summary>
        private void RaiseNotificationUnhandledException(Exception ex)
        {
            var handler = this.NotificationUnhandledException;
            if (handler != null)
            {
                handler(this, new NotificationUnhandledExceptionEventArgs(ex));
            }
        }

        /// <summary>
        /// Every gateway event goes through this or the non-generic overload, so handler exceptions
        /// reach NotificationUnhandledException instead of the setter or driver call that triggered
        /// them. With several handlers, one that throws stops those after it in the invocation
        /// list.
        /// </summary>
        private void RaiseShieldedEvent<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            try
            {
                if (handler != null)
                {
                    handler(this, args);
                }
            }
            catch (Exception ex)
            {
                this.RaiseNotificationUnhandledException(ex);
            }
        }

        /// <summary>
        /// Same shielding for plain EventHandler events with EventArgs.Empty; only
        /// CustomProfilesChanged uses it.
        /// </summary>
        private void RaiseShieldedEvent(EventHandler handler)
        {
            try
            {
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                this.RaiseNotificationUnhandledException(ex);
            }
        }

        [Conditional("DEBUG")]
        private static void GetDebugApplicationCommand(ref string command, string fileName)
        {
            if (string.IsNullOrEmpty(command))
            {
                string directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string path = Path.Combine(directory, fileName);
                if (File.Exists(path))
                {
                    command = "\"" + path + "\"";
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~FentetiaGateway()
        {
            // Dispose(false) does nothing, so finalization alone neither unregisters from the
            // driver nor disposes the interop object.
            this.Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Runs only for an explicit Dispose while the interop object exists, so a second
            // Dispose does nothing. asl is set to null before the object is disposed, and any
            // exception from unregistering or disposing is swallowed.
            if (disposing && this.asl != null)
            {
                try
                {
                    this.asl.UnregisterChangeNotifications();
                    var disposable = this.asl as IDisposable;
                    this.asl = null;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Receives driver notifications and raises the matching gateway event through the parent's
        /// shielded helpers. It reads the parent's delegate fields at call time, so handlers added
        /// after registration are included.
        /// </summary>
        private class FentetiaApiCallback : IFentetiaDS1APICallback
        {
            private FentetiaGateway parent;

            public FentetiaApiCallback(FentetiaGateway parent)
            {
                this.parent = parent;
            }
   
            public void OnActiveProfileChange(int profileID)
            {
                parent.RaiseShieldedEvent(parent.activeProfileChanged, new ActiveProfileChangedEventArgs(profileID));               
            }

            public void OnProfileDirtyStateChange(int dirtyState)
            {
                // A positive driver state reports dirty; zero or negative reports clean.
                parent.RaiseShieldedEvent(parent.profileDirtyStateChanged, new ProfileDirtyStateChangedEventArgs(dirtyState > 0));
            }

            public void OnProfileEQDirtyStateChange(int dirtyState)
            {
                parent.RaiseShieldedEvent(parent.profileEQDirtyStateChanged, new ProfileEQDirtyStateChangedEventArgs(dirtyState > 0));
            }

            public void OnCustomProfileTableChange()
            {
                parent.RaiseShieldedEvent(parent.customProfilesChanged);
            }
            
            /// <summary>
            /// Positive means on, as with IsFentetiaEnabled.
            /// </summary>
            public void OnEnableStateChange(int onElseOff)
            {
                parent.RaiseShieldedEvent(parent.enableStateChanged, new EnableStateChangedEventArgs(onElseOff > 0));
            }

            public void OnTechnologyControlChange(DS1APITechnology technology, uint onElseOff)
            {
                // Both argument objects are built up front: a bool for the four simple
                // technologies, and the raw value for the intelligent equalizer events.
                // Technologies not listed below raise nothing.
                var enableStateChangedEventArgs = new EnableStateChangedEventArgs(onElseOff != 0);
                var IEQStateChangedEventArgs = new IEQStateChangedEventArgs((int)onElseOff);
                var eqCoeffs = new EqualizerValue[20];

                switch (technology)
                {
                    case DS1APITechnology.DS1_T_VOLUMELEVELER:
                        parent.RaiseShieldedEvent(parent.isVolumeLevelerEnabledChanged, enableStateChangedEventArgs);
                        break;
                    case DS1APITechnology.DS1_T_SPEAKERVIRTUALIZER:
                        parent.RaiseShieldedEvent(parent.isSpeakersSurroundVirtualizerEnabledChanged, enableStateChangedEventArgs);
                        break;
                    case DS1APITechnology.DS1_T_HEADPHONEVIRTUALIZER:
                        parent.RaiseShieldedEvent(parent.isHeadphonesSurroundVirtualizerEnabledChanged, enableStateChangedEventArgs);
                        break;
                    case DS1APITechnology.DS1_T_DIALOGENHANCER:
                        parent.RaiseShieldedEvent(parent.isDialogEnhancerEnabledChanged, enableStateChangedEventArgs);
                        break;
                    // Raises five events and queries the driver for the current curve from inside
                    // its own callback.
                    case DS1APITechnology.DS1_T_INTELLIGENTEQUALIZER:
                        parent.RaiseShieldedEvent(parent.isIntelligentEqualizerEnabledChanged, IEQStateChangedEventArgs);
                        parent.RaiseShieldedEvent(parent.iEQStateChanged, IEQStateChangedEventArgs);
                        parent.RaiseShieldedEvent(parent.intelligentEqualizerChanged, new IntelligentEqualizerChangedEventArgs((int)onElseOff));
                        parent.RaiseShieldedEvent(parent.isGraphicEqualizerEnabledChanged, enableStateChangedEventArgs);
                        // Report the current EQ curve
                        eqCoeffs = parent.GetGraphicEqualizer();
                        parent.RaiseShieldedEvent(parent.graphicEqualizerChanged, new GraphicEqualizerChangedEventArgs(eqCoeffs));
                        break;
                }
            }
           
            public void OnGraphicEQChange(ref GraphicEQData pGraphicData)
            {
                // Converted with ToEqualizerValues, so the event carries exactly m_bands entries
                // from the driver's structure.
                parent.RaiseShieldedEvent(parent.graphicEqualizerChanged, new GraphicEqualizerChangedEventArgs(ToEqualizerValues(ref pGraphicData)));                
            }
            
            /// <summary>
            /// Only the four listed technologies are forwarded; patch changes for any other
            /// technology raise nothing.
            /// </summary>
            public void OnSimplePatchValueChange(ref DS1PatchValueUnion pPatchValue)
            {
                switch (pPatchValue.m_technology)
                {
                    case DS1APITechnology.DS1_T_VOLUMELEVELER:
                        // The volume slider is cast to int for its event args, while the
                        // virtualizer and dialog sliders are passed on as they come.
                        parent.RaiseShieldedEvent(parent.volumeLevelerChanged, new VolumeLevelerChangedEventArgs((int)pPatchValue.m_values.m_volumeSlider));
                        break;
                    case DS1APITechnology.DS1_T_SPEAKERVIRTUALIZER:
                        parent.RaiseShieldedEvent(parent.speakersSurroundVirtualizerChanged, new SurroundVirtualizerChangedEventArgs(pPatchValue.m_values.m_speakerVirtualizerSlider));
                        break;
                    case DS1APITechnology.DS1_T_HEADPHONEVIRTUALIZER:
                        parent.RaiseShieldedEvent(parent.headphonesSurroundVirtualizerChanged, new SurroundVirtualizerChangedEventArgs(pPatchValue.m_values.m_headphoneVirtualizerSlider));
                        break;
                    case DS1APITechnology.DS1_T_DIALOGENHANCER:
                        parent.RaiseShieldedEvent(parent.dialogEnhancerChanged, new DialogEnhancerChangedEventArgs(pPatchValue.m_values.m_enhancementSlider));
                        break;
                }
            }
        }
    }
}
