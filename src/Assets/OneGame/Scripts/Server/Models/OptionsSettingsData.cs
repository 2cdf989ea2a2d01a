/*
 * Player option flags plus a gear-shift input compensation value, with a constant key string for
 * each option.
 */
namespace Crashers {
  public class OptionsSettingsData {

    /// <summary>
    /// One key per option; the gear-shift key pairs with the float GearShiftInputCompensation
    /// rather than a boolean.
    /// </summary>
    public const string PrefsKey_Music = "options_settings_music";
    public const string PrefsKey_EFX = "options_settings_efx";
    public const string PrefsKey_EveryPlay = "options_settings_everyplay";
    public const string PrefsKey_Notifications = "options_settings_notification";
    public const string PrefsKey_AutoLaneCentre = "options_settings_autolanecentre";
    public const string PrefsKey_GearShiftInput = "options_settings_gearshiftinputcompensation";
    public bool Music;
    public bool SoundEffects;
    public bool Everyplay;	
    public bool Notifications;
    public bool AutoLaneCentre;
    public float GearShiftInputCompensation;

    public OptionsSettingsData() {
    }

    /// <summary>
    /// Sets Music, SoundEffects, Everyplay, Notifications and AutoLaneCentre;
    /// GearShiftInputCompensation keeps its default of 0.
    /// </summary>
    public OptionsSettingsData( bool music, bool sfx, bool everyplay, bool facebook, bool notifications, bool autolanecentre ) {
      this.Music	= music;
      this.SoundEffects	= sfx;
      this.Everyplay	= everyplay;
      this.Notifications	= notifications;
      this.AutoLaneCentre	= autolanecentre;
    }

    /// <summary>
    /// Field-by-field copy of all six settings; changing the copy leaves this instance unchanged.
    /// </summary>
    public OptionsSettingsData GetCopy() {
      OptionsSettingsData copy = new OptionsSettingsData();
      copy.Music			= Music;
      copy.SoundEffects		= SoundEffects;
      copy.Everyplay		= Everyplay;
      copy.Notifications	= Notifications;
      copy.AutoLaneCentre	= AutoLaneCentre;
      copy.GearShiftInputCompensation	= GearShiftInputCompensation;
      return copy;
    }
  }
}
