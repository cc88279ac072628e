/*
 * Applies look settings to a Cinemachine FreeLook camera and saves them after each change.
 * Initialize must run before any change handler, since it loads the settings object and reads the
 * base speeds the handlers use. It then syncs the slider and toggles and applies each stored value
 * to the camera.
 */
using Cinemachine;
using PlatformerSaveSystem;
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
    [SerializeField] private CinemachineFreeLook cameraSettings;
    [SerializeField] private Slider sensitivitySlider;
    [SerializeField] private Toggle invertHorToggle, invertVerToggle;

    private Settings currentSettings;

    private float yGain, xGain;

    public void Initialize()
    {
        // The base speeds are whatever the camera holds at this moment, and sensitivity multiplies
        // them; a base of 300 at sensitivity 0.5 gives 150.
        yGain = cameraSettings.m_YAxis.m_MaxSpeed;
        xGain = cameraSettings.m_XAxis.m_MaxSpeed;

        currentSettings = SaveSystem.LoadSettings();

        sensitivitySlider.value = currentSettings.sensitivity;
        invertHorToggle.isOn = currentSettings.invertHor;
        invertVerToggle.isOn = currentSettings.invertVer;

        SensitivityChanged(currentSettings.sensitivity);
        InvertHorizontalChanged(currentSettings.invertHor);
        InvertVerticalChanged(currentSettings.invertVer);
    }

    public void SensitivityChanged(float newValue)
    {
        cameraSettings.m_YAxis.m_MaxSpeed = newValue * yGain;
        cameraSettings.m_XAxis.m_MaxSpeed = newValue * xGain;

        currentSettings.sensitivity = newValue;
        // Every change is saved at once, so Initialize alone writes the settings three times.
        SaveCurrentSettings();
    }

    public void InvertHorizontalChanged(bool newValue)
    {
        cameraSettings.m_XAxis.m_InvertInput = newValue;

        currentSettings.invertHor = newValue;
        SaveCurrentSettings();
    }

    public void InvertVerticalChanged(bool newValue)
    {
        cameraSettings.m_YAxis.m_InvertInput = newValue;

        currentSettings.invertVer = newValue;
        SaveCurrentSettings();
    }

    private void SaveCurrentSettings()
    {
        SaveSystem.SaveSettings(currentSettings);
    }
}
