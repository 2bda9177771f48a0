/*
 * Tests FentetiaGateway against the driver's process-wide state. Every gateway and every driver
 * object share one set of values and one callback table, so each test first sets what it later
 * reads. Where two gateways appear, a change made through one must reach the handlers of the
 * other. The assertions read events right after each setter returns, so they rely on every
 * notification arriving before the setter ends.
 */
namespace Fentetia.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Fentetia.Interop;
    using Xunit;

    /// <summary>
    /// The gateway as a caller uses it, over the driver stand-in. All gateways share one driver,
    /// so each test sets what it reads, and the tests run one at a time.
    /// </summary>
    public class InteropTests
    {
        private static FentetiaGateway Connect()
        {
            // Every test initializes a gateway before it makes any other call on it.
            var gateway = new FentetiaGateway();
            gateway.Initialize();
            return gateway;
        }

        private static EqualizerValue[] Curve(int bands, float gainStep)
        {
            // Bands sit at 100, 200, ... Hz, and the gains rise by gainStep from 0; Curve(3, 1.5f)
            // has gains 0, 1.5 and 3.
            return Enumerable.Range(0, bands).Select(i => new EqualizerValue { Frequency = 100 * (i + 1), Gain = i * gainStep }).ToArray();
        }

        [Fact]
        public void InitializeConnectsAndReadsTheDriverVersion()
        {
            using (var gateway = Connect())
            {
                // The driver builds its version from its own assembly version (major, minor,
                // build, revision), so this test expects that assembly to be 1.0.0.0.
                Assert.Equal(new Version(1, 0, 0, 0), gateway.Version);
            }
        }

        [Fact]
        public void MasterEnableIsSetAndToggled()
        {
            using (var gateway = Connect())
            {
                // The enable is set first because an earlier test may have left either state; the
                // driver's toggle then turns 0 into 1.
                gateway.IsFentetiaEnabled = false;
                Assert.False(gateway.IsFentetiaEnabled);
                Assert.True(gateway.ToggleFentetiaEnable());
                Assert.True(gateway.IsFentetiaEnabled);
            }
        }

        [Fact]
        public void ProfilesKeepTheirSlotsAndTrackDirtyState()
        {
            using (var gateway = Connect())
            {
                gateway.SetCustomProfileName(ProfileConstants.Custom1Profile, null);
                gateway.SetCustomProfileName(ProfileConstants.Custom2Profile, "Evening", false);
                // The driver keeps one name slot for each id. After one custom slot is cleared and
                // the other is named, the list must hold ids 0 to 3 and 5, so an unnamed slot is
                // left out.
                Assert.Equal(new[] { 0, 1, 2, 3, 5 }, gateway.GetProfiles().Select(p => p.Id));
                Assert.Equal("Evening", gateway.GetProfiles().Last().Name);

                gateway.ActiveProfile = ProfileConstants.GamesProfile;
                Assert.Equal(ProfileConstants.GamesProfile, gateway.ActiveProfile);
                // The revert clears the active profile's dirty flags left by earlier tests, so the
                // true readings below come only from this curve.
                gateway.RevertActiveProfile();
                Assert.False(gateway.IsProfileDirty);

                // Setting a curve marks both the profile and its equalizer dirty, and only for the
                // active profile: Games is dirty here, Music is not.
                gateway.SetGraphicEqualizer(Curve(20, 1));
                Assert.True(gateway.IsProfileDirty);
                Assert.True(gateway.IsProfileIdDirty(ProfileConstants.GamesProfile));
                Assert.False(gateway.IsProfileIdDirty(ProfileConstants.MusicProfile));
                Assert.True(gateway.IsEQDirty);

                // Reverting the equalizer restores the flat 20-band default curve and clears only
                // the equalizer flag; the profile flag stays as it was until the full revert
                // below.
                gateway.RevertGEQForActiveProfile();
                Assert.False(gateway.IsEQDirty);
                Assert.All(gateway.GetGraphicEqualizer(), band => Assert.Equal(0, band.Gain));

                gateway.RevertActiveProfile();
                Assert.False(gateway.IsProfileDirty);
            }
        }

        [Fact]
        public void CustomProfileIsCreatedRenamedAndDeleted()
        {
            using (var gateway = Connect())
            {
                int changes = 0;
                gateway.CustomProfilesChanged += (s, e) => changes++;

                // Creating the profile writes the name into that custom slot, so the list shows
                // the profile with that id and name.
                gateway.CreateCustomProfile(ProfileConstants.Custom1Profile, "Night");
                Assert.Contains(gateway.GetProfiles(), p => p.Id == ProfileConstants.Custom1Profile && p.Name == "Night");
                Assert.True(changes > 0);

                gateway.SetCustomProfileName(ProfileConstants.Custom1Profile, "Late night");
                Assert.Contains(gateway.GetProfiles(), p => p.Id == ProfileConstants.Custom1Profile && p.Name == "Late night");

                // Music is made active and edited first, so the checks after the delete show that
                // deleting another profile leaves the active profile's dirty state and curve
                // alone.
                gateway.ActiveProfile = ProfileConstants.MusicProfile;
                gateway.SetGraphicEqualizer(Curve(20, 1));
                // The count is reset here so that only the notifications caused by the delete are
                // counted.
                changes = 0;
                gateway.DeleteCustomProfile(ProfileConstants.Custom1Profile);
                Assert.True(changes > 0);
                Assert.DoesNotContain(gateway.GetProfiles(), p => p.Id == ProfileConstants.Custom1Profile);
                Assert.True(gateway.IsProfileDirty);
                Assert.Equal(Curve(20, 1), gateway.GetGraphicEqualizer());
            }
        }

        [Fact]
        public void VolumeLevelerIsSetAndEnabled()
        {
            using (var gateway = Connect())
            {
                // A whole number reads back unchanged; the next test covers fractions, which the
                // driver's uint slider cannot hold.
                gateway.VolumeLeveler = 6;
                Assert.Equal(6, gateway.VolumeLeveler);
                gateway.IsVolumeLevelerEnabled = true;
                Assert.True(gateway.IsVolumeLevelerEnabled);
                // Both states are set and read back, so the result does not depend on what earlier
                // tests left.
                gateway.IsVolumeLevelerEnabled = false;
                Assert.False(gateway.IsVolumeLevelerEnabled);
            }
        }

        /// <summary>
        /// The driver keeps the whole number; the gateway that set the value keeps its own copy
        /// until ClearVolumeLeveler.
        /// </summary>
        [Fact]
        public void VolumeLevelerKeepsItsLocalCopyUntilCleared()
        {
            using (var gateway = Connect())
            using (var other = Connect())
            {
                // The gateway that set 7.8 reads 7.8 back, while a second gateway that reads from
                // the driver gets 7, the fraction dropped rather than rounded to 8.
                gateway.VolumeLeveler = 7.8f;
                Assert.Equal(7.8f, gateway.VolumeLeveler);
                Assert.Equal(7, other.VolumeLeveler);

                // A write through the other gateway does not replace the first gateway's own copy;
                // only ClearVolumeLeveler drops that copy, and after it the driver's 3 is read.
                other.VolumeLeveler = 3;
                Assert.Equal(7.8f, gateway.VolumeLeveler);
                gateway.ClearVolumeLeveler();
                Assert.Equal(3, gateway.VolumeLeveler);
            }
        }

        [Fact]
        public void SpeakersVirtualizerIsSetAndEnabled()
        {
            using (var gateway = Connect())
            {
                // The speaker slider is a float in the driver, and 4.5 is exact in binary, so the
                // equality check reads it back exactly.
                gateway.SpeakersSurroundVirtualizer = 4.5f;
                gateway.IsSpeakersSurroundVirtualizerEnabled = true;
                Assert.Equal(4.5f, gateway.SpeakersSurroundVirtualizer);
                Assert.True(gateway.IsSpeakersSurroundVirtualizerEnabled);
            }
        }

        [Fact]
        public void HeadphonesVirtualizerIsSetAndEnabled()
        {
            using (var gateway = Connect())
            {
                // The driver keeps a separate slider value for each technology, so writing the
                // headphone slider must leave the speaker slider at 1, even though the fields of
                // the union share one location.
                gateway.SpeakersSurroundVirtualizer = 1;
                gateway.HeadphonesSurroundVirtualizer = 2.5f;
                gateway.IsHeadphonesSurroundVirtualizerEnabled = true;
                Assert.Equal(2.5f, gateway.HeadphonesSurroundVirtualizer);
                Assert.Equal(1, gateway.SpeakersSurroundVirtualizer);
                Assert.True(gateway.IsHeadphonesSurroundVirtualizerEnabled);
                gateway.IsHeadphonesSurroundVirtualizerEnabled = false;
                Assert.False(gateway.IsHeadphonesSurroundVirtualizerEnabled);
            }
        }

        [Fact]
        public void DialogEnhancerIsSetAndEnabled()
        {
            using (var gateway = Connect())
            {
                // 0.25 is exact in binary, so float equality holds after the round trip.
                gateway.DialogEnhancer = 0.25f;
                gateway.IsDialogEnhancerEnabled = true;
                Assert.Equal(0.25f, gateway.DialogEnhancer);
                Assert.True(gateway.IsDialogEnhancerEnabled);
            }
        }

        [Fact]
        public void IntelligentEqualizerSetterRaisesItsFourEvents()
        {
            using (var gateway = Connect())
            {
                var raised = new List<string>();
                gateway.IsIntelligentEqualizerEnabledChanged += (s, e) => raised.Add("state " + e.Value);
                gateway.ProfileDirtyStateChanged += (s, e) => raised.Add("dirty " + e.Value);
                gateway.ProfileEQDirtyStateChanged += (s, e) => raised.Add("eq dirty " + e.Value);
                gateway.GraphicEqualizerChanged += (s, e) => raised.Add("curve " + e.Value.Length);
                // The revert clears both dirty flags first, so setting the intelligent equalizer
                // moves each of them from false to true, and each move raises its event.
                gateway.RevertActiveProfile();
                raised.Clear();

                gateway.IntelligentEqualizer = 2;

                Assert.Equal(2, gateway.IntelligentEqualizer);
                // Only the last four events are compared, and in this order; the curve event
                // reports the 20 bands of the default curve that the revert restored.
                Assert.Equal(new[] { "state 2", "dirty True", "eq dirty True", "curve 20" }, raised.Skip(raised.Count - 4));
            }
        }

        [Fact]
        public void IntelligentEqualizerIsEnabledAndDisabled()
        {
            using (var gateway = Connect())
            {
                // Both states are written and read back, so whatever the shared state held before
                // does not matter.
                gateway.IsIntelligentEqualizerEnabled = true;
                Assert.True(gateway.IsIntelligentEqualizerEnabled);
                gateway.IsIntelligentEqualizerEnabled = false;
                Assert.False(gateway.IsIntelligentEqualizerEnabled);
            }
        }

        [Fact]
        public void GraphicEqualizerCurveRangeAndEnable()
        {
            using (var gateway = Connect())
            {
                gateway.SetGraphicEqualizer(Curve(10, 1.5f));
                // A 10-band curve must come back with exactly 10 bands and the same gains.
                Assert.Equal(Curve(10, 1.5f), gateway.GetGraphicEqualizer());

                gateway.IsGraphicEqualizerEnabled = true;
                Assert.True(gateway.IsGraphicEqualizerEnabled);
                gateway.IsGraphicEqualizerEnabled = false;
                Assert.False(gateway.IsGraphicEqualizerEnabled);

                // Setting the range to 10 must reach the driver and set the gain limits to ±10,
                // with tick frequency and large change both at 5, half the range. Setting
                // GEQRangeMax back to 12 must update Constants as well, and 12 is also the
                // driver's starting range for later tests.
                Constants.SetSEQRange(10);
                Assert.Equal(10, gateway.GetGEQRangeMax());
                Assert.Equal(new[] { 10f, -10f, 5f, 5f }, new[] { Constants.GraphicEQGainMax, Constants.GraphicEQGainMin, Constants.GraphicEQTickFrequency, Constants.GraphicEQLargeChange });
                gateway.GEQRangeMax = 12;
                Assert.Equal(12, Constants.GraphicEQGainMax);
            }
        }

        [Fact]
        public void GraphicEqualizerRejectsNullAndMoreThanFortyBands()
        {
            using (var gateway = Connect())
            {
                gateway.SetGraphicEqualizer(Curve(20, 1));
                // Neither a null curve nor a 41-band curve may change the driver: after both
                // throws, the 20-band curve set first must still read back.
                Assert.Throws<ArgumentNullException>(() => gateway.SetGraphicEqualizer(null));
                Assert.Throws<IndexOutOfRangeException>(() => gateway.SetGraphicEqualizer(Curve(41, 2)));
                Assert.Equal(Curve(20, 1), gateway.GetGraphicEqualizer());
            }
        }

        [Fact]
        public void VisualizationFollowsTheCurveAndSamplingPeriod()
        {
            using (var gateway = Connect())
            {
                gateway.SetGraphicEqualizer(Curve(20, 0.5f));
                // The driver maps visualization output i to curve band i * bands / outputs; with
                // 20 outputs and 20 bands, output 7 takes band 7 * 20 / 20 = 7, so the gains equal
                // those of the curve.
                Assert.Equal(Curve(20, 0.5f).Select(band => band.Gain), gateway.GetVisualizationData().Gains);

                gateway.VisualizationSamplingPeriod = 25;
                Assert.Equal(25, gateway.GetVisualizationSamplingPeriod());
            }
        }

        [Fact]
        public void DemoModeRevertsToTheProfileAndEnableItReplaced()
        {
            using (var gateway = Connect())
            {
                // Both reverts run through the same steps, and each must restore the profile and
                // enable that were in force before the demo started.
                foreach (Action revert in new Action[] { gateway.RevertFromDemoMode, gateway.ForceRevertFromDemoMode })
                {
                    // The driver saves the state only at the first demo call after a revert, so
                    // each round sets Music and on again before it enters the demo.
                    gateway.ActiveProfile = ProfileConstants.MusicProfile;
                    gateway.IsFentetiaEnabled = true;
                    gateway.SetDemoProfileAndEnable(ProfileConstants.DemoMovieProfile, false);
                    Assert.True(gateway.IsInDemoMode);
                    Assert.False(gateway.IsFentetiaEnabled);

                    revert();

                    Assert.False(gateway.IsInDemoMode);
                    Assert.Equal(ProfileConstants.MusicProfile, gateway.ActiveProfile);
                    Assert.True(gateway.IsFentetiaEnabled);
                }
            }
        }

        [Fact]
        public void DriverInformationListsTechnologiesAndCommands()
        {
            using (var gateway = Connect())
            {
                var expected = MasterEnables.AudioOptimizer | MasterEnables.AudioRegulator | MasterEnables.VolumeLeveler
                               | MasterEnables.VolumeMaximizer | MasterEnables.GraphicEqualizer | MasterEnables.SpeakersVirtualizer;
                // The driver reports a fixed mask for every gateway, made of exactly these six
                // flags.
                Assert.Equal(expected, gateway.GetTechnologyMasterEnables());

                var commands = new[] { gateway.FentetiaProfileEditorCommand, gateway.FentetiaDemoAppCommand, gateway.FentetiaSelectorAppCommand };
                Assert.All(commands, command => Assert.False(string.IsNullOrEmpty(command)));
                // The driver returns each command as the quoted path of its own program file in
                // the driver's folder, so the three strings must all differ.
                Assert.Equal(3, commands.Distinct().Count());
            }
        }

        [Fact]
        public void DriverCallbackReachesHandlersOfAnotherGateway()
        {
            using (var listener = Connect())
            using (var caller = Connect())
            {
                var profiles = new List<int>();
                listener.ActiveProfileChanged += (s, e) => profiles.Add(e.Value);

                // Both gateways register with the driver, and the listener's handler must run
                // exactly once for the change made through the caller.
                caller.ActiveProfile = ProfileConstants.VoiceProfile;

                Assert.Equal(new[] { ProfileConstants.VoiceProfile }, profiles);
            }
        }

        [Fact]
        public void DriverCallbackRaisesTheIntelligentEqualizerAndHeadphoneEvents()
        {
            using (var listener = Connect())
            using (var caller = Connect())
            {
                var raised = new List<string>();
                listener.IEQStateChanged += (s, e) => raised.Add("state " + e.Value);
                listener.IntelligentEqualizerChanged += (s, e) => raised.Add("ieq " + e.Value);
                listener.HeadphonesSurroundVirtualizerChanged += (s, e) => raised.Add("headphones " + e.Value);
                listener.IsHeadphonesSurroundVirtualizerEnabledChanged += (s, e) => raised.Add("headphones on " + e.Value);

                caller.IntelligentEqualizer = 3;
                caller.HeadphonesSurroundVirtualizer = 1.5f;
                caller.IsHeadphonesSurroundVirtualizerEnabled = true;

                // Each setter on the caller raises its own events at the listener, in call order;
                // both intelligent equalizer events carry the value 3 that was set.
                Assert.Equal(new[] { "state 3", "ieq 3", "headphones 1.5", "headphones on True" }, raised);
            }
        }

        [Fact]
        public void ThrowingHandlerIsReportedAndTheCallerGoesOn()
        {
            using (var gateway = Connect())
            {
                var reported = new List<Exception>();
                gateway.NotificationUnhandledException += (s, e) => reported.Add(e.Exception);
                gateway.EnableStateChanged += (s, e) => { throw new InvalidOperationException("handler"); };

                gateway.IsFentetiaEnabled = true;

                // The exception thrown by the handler is reported once through
                // NotificationUnhandledException instead of escaping the setter, and the enable
                // change still takes effect.
                Assert.Equal("handler", Assert.Single(reported).Message);
                Assert.True(gateway.IsFentetiaEnabled);
            }
        }

        [Fact]
        public void RemovingOneHandlerKeepsOthersUntilDispose()
        {
            // This gateway is not in a using block because the test disposes it partway through
            // and then checks that it no longer counts events.
            var gateway = Connect();
            using (var caller = Connect())
            {
                int profileEvents = 0, enableEvents = 0;
                EventHandler<ActiveProfileChangedEventArgs> onProfile = (s, e) => profileEvents++;
                gateway.ActiveProfileChanged += onProfile;
                gateway.EnableStateChanged += (s, e) => enableEvents++;

                gateway.ActiveProfileChanged -= onProfile;
                caller.ActiveProfile = ProfileConstants.MovieProfile;
                caller.IsFentetiaEnabled = true;
                // Removing the profile handler must leave the enable handler attached: the profile
                // change counts 0 and the enable change counts 1.
                Assert.Equal(new[] { 0, 1 }, new[] { profileEvents, enableEvents });

                gateway.Dispose();
                caller.IsFentetiaEnabled = false;
                // After Dispose, the next enable change must not reach the disposed gateway's
                // handler, so the count stays at 1.
                Assert.Equal(1, enableEvents);
            }
        }
    }
}
