using System;
using System.Linq;

namespace Fentetia.Interop
{
    /// <summary>
    /// The main interface to the Fentetia Gateway.
    /// </summary>
    public interface IFentetiaGateway
    {
        /// <summary>
        /// Occurs when Fentetia enable state changes.
        /// </summary>
        event EventHandler<EnableStateChangedEventArgs> EnableStateChanged;

        /// <summary>
        /// Occurs when Fentetia smart equalizer is enabled or disabled.
        /// </summary>
        event EventHandler<IEQStateChangedEventArgs> IEQStateChanged;

        /// <summary>
        /// Occurs when GEQ parameters are changed.
        /// </summary>
        event EventHandler<GraphicEqualizerChangedEventArgs> GraphicEqualizerChanged;

        /// <summary>
        /// Occurs when active audio profile is changed.
        /// </summary>
        event EventHandler<ActiveProfileChangedEventArgs> ActiveProfileChanged;

        /// <summary>
        /// Occurs when the dirty flag of any audio profile is changed.
        /// </summary>
        event EventHandler<ProfileDirtyStateChangedEventArgs> ProfileDirtyStateChanged;

        /// <summary>
        /// Occurs when the EQ dirty flag of any audio profile is changed.
        /// </summary>
        event EventHandler<ProfileEQDirtyStateChangedEventArgs> ProfileEQDirtyStateChanged;

        /// <summary>
        /// Occurs when there is a change in the list of available Custom Profiles.
        /// </summary>
        event EventHandler CustomProfilesChanged;

        /// <summary>
        /// Occurs when volume leveler value is changed.
        /// </summary>
        event EventHandler<VolumeLevelerChangedEventArgs> VolumeLevelerChanged;

        /// <summary>
        /// Occurs when speaker surround virtualizer value is changed.
        /// </summary>
        event EventHandler<SurroundVirtualizerChangedEventArgs> SpeakersSurroundVirtualizerChanged;

        /// <summary>
        /// Occurs when headphone surround virtualizer value is changed.
        /// </summary>
        event EventHandler<SurroundVirtualizerChangedEventArgs> HeadphonesSurroundVirtualizerChanged;

        /// <summary>
        /// Occurs when dialog enhancer value is changed.
        /// </summary>
        event EventHandler<DialogEnhancerChangedEventArgs> DialogEnhancerChanged;

        /// <summary>
        /// Occurs when IEQ value is changed.
        /// </summary>
        event EventHandler<IntelligentEqualizerChangedEventArgs> IntelligentEqualizerChanged;

        /// <summary>
        /// Occurs when volume leveler enable state is changed.
        /// </summary>
        event EventHandler<EnableStateChangedEventArgs> IsVolumeLevelerEnabledChanged;

        /// <summary>
        /// Occurs when speaker surround virtualizer enable state is changed.
        /// </summary>
        event EventHandler<EnableStateChangedEventArgs> IsSpeakersSurroundVirtualizerEnabledChanged;

        /// <summary>
        /// Occurs when headphone surround virtualizer enable state is changed.
        /// </summary>
        event EventHandler<EnableStateChangedEventArgs> IsHeadphonesSurroundVirtualizerEnabledChanged;

        /// <summary>
        /// Occurs when dialog enhancer enable state is changed.
        /// </summary>
        event EventHandler<EnableStateChangedEventArgs> IsDialogEnhancerEnabledChanged;

        /// <summary>
        /// Occurs when IEQ enable state is changed.
        /// </summary>
        event EventHandler<IEQStateChangedEventArgs> IsIntelligentEqualizerEnabledChanged;

        /// <summary>
        /// Occurs when GEQ enable state is changed.
        /// </summary>
        event EventHandler<EnableStateChangedEventArgs> IsGraphicEqualizerEnabledChanged;

        /// <summary>
        /// Gets or sets the active profile.
        /// </summary>
        int ActiveProfile { get; set; }

        /// <summary>
        /// Reverts the active profile.
        /// </summary>
        void RevertActiveProfile();

        /// <summary>
        /// Reverts the GEQ values for the active profile from the saved settings.
        /// </summary>
        void RevertGEQForActiveProfile();

        /// <summary>
        /// Clears the Volume Leveler setting for all the profiles.
        /// </summary>
        /// <remarks>This method should only be used after an IEQ measurement is made.</remarks>
        void ClearVolumeLeveler();

        /// <summary>
        /// Gets or sets the Fentetia enable.
        /// </summary>
        bool IsFentetiaEnabled { get; set; }

        /// <summary>
        /// Gets the dirty flag of active audio profile.
        /// </summary>
        bool IsProfileDirty { get; }

        /// <summary>
        /// Checks if dirty flag of a specific audio profile is set
        /// </summary>
        /// <param name="profileId">The id of the profile that needs to be checked</param>
        bool IsProfileIdDirty(int profileId);

        /// <summary>
        /// Gets the EQ dirty flag of active audio profile.  (IsIEQDirty || IsGEQDirty)
        /// </summary>
        bool IsEQDirty { get; } 

        /// <summary>
        /// Gets or sets volume leveler setting.
        /// </summary>
        float VolumeLeveler { get; set; }

        /// <summary>
        /// Gets or sets IEQ setting (-1 for manual OFF).
        /// </summary>
        int IntelligentEqualizer { get; set; }

        /// <summary>
        /// Sets GEQ setting.
        /// </summary>
        void SetGraphicEqualizer(EqualizerValue[] value);

        /// <summary>
        /// Gets GEQ setting.
        /// </summary>
        EqualizerValue[] GetGraphicEqualizer();

        /// <summary>
        /// Gets or sets speaker virtualizer setting.
        /// </summary>
        float SpeakersSurroundVirtualizer { get; set; }

        /// <summary>
        /// Gets or sets headphone virtualizer setting.
        /// </summary>
        float HeadphonesSurroundVirtualizer { get; set; }

        /// <summary>
        /// Gets or sets dialog enhancer setting.
        /// </summary>
        float DialogEnhancer { get; set; }

        /// <summary>
        /// Gets or sets the visualization update rate (in Hertz).
        /// </summary>
        int VisualizationSamplingPeriod { get; set; }

        /// <summary>
        /// Gets or sets volume leveler enable.
        /// </summary>
        bool IsVolumeLevelerEnabled { get; set; }

        /// <summary>
        /// Gets or sets speaker surround virtualizer enable.
        /// </summary>
        bool IsSpeakersSurroundVirtualizerEnabled { get; set; }

        /// <summary>
        /// Gets or sets headphone surround virtualizer enable.
        /// </summary>
        bool IsHeadphonesSurroundVirtualizerEnabled { get; set; }

        /// <summary>
        /// Gets or sets dialog enhancer enable.
        /// </summary>
        bool IsDialogEnhancerEnabled { get; set; }

        /// <summary>
        /// Gets or sets IEQ enable.
        /// </summary>
        bool IsIntelligentEqualizerEnabled { get; set; }

        /// <summary>
        /// Gets or sets GEQ enable.
        /// </summary>
        bool IsGraphicEqualizerEnabled { get; set; }

        /// <summary>
        /// Gets the Fentetia Profile Editor command.
        /// </summary>
        string FentetiaProfileEditorCommand { get; }

        /// <summary>
        /// Gets the Fentetia Demo App command.
        /// </summary>
        string FentetiaDemoAppCommand {get;}

        /// <summary>
        /// Gets the Fentetia Selector command.
        /// </summary>
        string FentetiaSelectorAppCommand { get; }

        /// <summary>
        /// Gets a value indicating whether it is currently in demo mode.
        /// </summary>
        bool IsInDemoMode { get; }

        /// <summary>
        /// Initializes the Fentetia Gateway interface.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Toggles the current Fentetia enable state.
        /// </summary>
        bool ToggleFentetiaEnable();

        /// <summary>
        /// Gets the normalized peak, bass and stereo levels for each processed channel.
        /// </summary>
        VisualizationData GetVisualizationData();

        /// <summary>
        /// Gets the available profiles.
        /// </summary>
        /// <returns>Profile informations.</returns>
        ProfileInfo[] GetProfiles();

        /// <summary>
        /// Creates a custom profile.
        /// </summary>
        /// <param name="profileId">Profile ID.</param>
        /// <param name="name">Profile name.</param>
        void CreateCustomProfile(int profileId, string name);

        /// <summary>
        /// Changes custom profile name.
        /// </summary>
        /// <param name="profileId">Profile ID.</param>
        /// <param name="name">Profile name.</param>
        void SetCustomProfileName(int profileId, string name);

        /// <summary>
        /// Deletes a custom profile.
        /// </summary>
        /// <param name="profileId">Profile ID.</param>
        void DeleteCustomProfile(int profileId);

        /// <summary>
        /// Sets the demo profile id and enables fentetia for demo.
        /// </summary>
        /// <param name="demoProfileId">Demo Profile ID.</param>
        /// <param name="demoFentetiaEnable">Demo Fentetia enable state.</param>
        /// <remarks>
        /// This function causes OnProfileChanged events to be fired while in demo mode.
        /// </remarks>
        void SetDemoProfileAndEnable(int demoProfileId, bool demoFentetiaEnable);

        /// <summary>
        /// Reverts from demo mode to normal mode.
        /// </summary>
        void RevertFromDemoMode();

        /// <summary>
        /// Forcefully reverts from demo mode to normal mode if no update was performed since start-up. Indicating the demo application crashed.
        /// </summary>
        void ForceRevertFromDemoMode();

        /// <summary>
        /// Return the supported technology.
        /// </summary>
        /// <returns>master enable.</returns>
        MasterEnables GetTechnologyMasterEnables();

        /// <summary>
        /// Gets the GEQ valid range maximum value.
        /// </summary>
        /// <returns>The maximum value.</returns>
        int GetGEQRangeMax();

        /// <summary>
        /// Gets the visualization sphere sampling period in Hz.
        /// </summary>
        int GetVisualizationSamplingPeriod();
    }
}
