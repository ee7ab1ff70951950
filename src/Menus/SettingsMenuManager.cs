/*
 * Binds the settings menu widgets to GameManager.control.settings. Start copies every stored value
 * into the UI. Widget callbacks then pass a label string that picks which setting to update, write
 * the new value back and call ChangeSettings. Each array is indexed by position, so the order of
 * the elements assigned in the inspector must match the indices used here.
 */
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
    public class SettingsMenuManager : MonoBehaviour
    {
        /// <summary>
        /// These are the labels shown on toggle buttons, not Toggle components. Each shows its
        /// setting's state as text.
        /// </summary>
        public TextMeshProUGUI[] toggles;
        public Slider[] sliders;
        public TMP_InputField[] inputs;
        public TMP_Dropdown[] dropdowns;

        void Start()
        {
            // bool.ToString gives "True" or "False", which ToUpper turns into "TRUE" or "FALSE".
            toggles[0].text = GameManager.control.settings.vignette.ToString().ToUpper();
            toggles[1].text = GameManager.control.settings.bloom.ToString().ToUpper();
            toggles[2].text = GameManager.control.settings.disableClickToAim.ToString().ToUpper();
            toggles[3].text = GameManager.control.settings.colorGrading.ToString().ToUpper();
            toggles[4].text = GameManager.control.settings.showAmmoAsClips.ToString().ToUpper();
            toggles[5].text = GameManager.control.settings.showScreenBlood.ToString().ToUpper();
            toggles[6].text = GameManager.control.settings.dynamicDifficulty.ToString().ToUpper();

            sliders[0].value = GameManager.control.settings.ambientBrightness;
            sliders[1].value = GameManager.control.settings.masterVolume;
            sliders[2].value = GameManager.control.settings.musicVolume;

            inputs[0].text = GameManager.control.settings.pixelLightCount.ToString().ToUpper();

            // Dropdown settings are stored as option indices, so reordering the dropdown options
            // changes what a saved value selects.
            dropdowns[0].value = GameManager.control.settings.healthBar;
            dropdowns[1].value = GameManager.control.settings.difficulty;
        }

        /// <summary>
        /// value must match one of the labels exactly, including case and spaces. Any other string
        /// changes nothing but still calls ChangeSettings.
        /// </summary>
        public void ToggleValue(string value)
        {
            if (value == "Vignette")
            {
                GameManager.control.settings.vignette = !GameManager.control.settings.vignette;
                // Inverts the stored flag, then refreshes the label from the new value so the UI
                // and the setting stay in step.
                toggles[0].text = GameManager.control.settings.vignette.ToString().ToUpper();
            }
            else if(value == "Bloom")
            {
                GameManager.control.settings.bloom = !GameManager.control.settings.bloom;
                toggles[1].text = GameManager.control.settings.bloom.ToString().ToUpper();
            }
            else if (value == "Disable Click To Aim")
            {
                GameManager.control.settings.disableClickToAim = !GameManager.control.settings.disableClickToAim;
                toggles[2].text = GameManager.control.settings.disableClickToAim.ToString().ToUpper();
            }
            else if (value == "Color Grading")
            {
                GameManager.control.settings.colorGrading = !GameManager.control.settings.colorGrading;
                toggles[3].text = GameManager.control.settings.colorGrading.ToString().ToUpper();
            }
            else if (value == "Show Ammo As Clips")
            {
                GameManager.control.settings.showAmmoAsClips = !GameManager.control.settings.showAmmoAsClips;
                toggles[4].text = GameManager.control.settings.showAmmoAsClips.ToString().ToUpper();
            }
            else if (value == "Show Screen Blood")
            {
                GameManager.control.settings.showScreenBlood = !GameManager.control.settings.showScreenBlood;
                toggles[5].text = GameManager.control.settings.showScreenBlood.ToString().ToUpper();
            }
            else if (value == "Dynamic Difficulty")
            {
                GameManager.control.settings.dynamicDifficulty = !GameManager.control.settings.dynamicDifficulty;
                toggles[6].text = GameManager.control.settings.dynamicDifficulty.ToString().ToUpper();
            }

            // This runs after every branch, so the change is passed on whichever setting was
            // toggled.
            GameManager.control.ChangeSettings();
        }

        /// <summary>
        /// Reads the current slider value rather than taking it as a parameter, so each label
        /// string must belong to the slider at the matching index.
        /// </summary>
        public void SlideValue(string value)
        {
            if (value == "Brightness")
            {
                GameManager.control.settings.ambientBrightness = sliders[0].value;
                Debug.Log(sliders[0].value);
            }
            else if (value == "Master Volume")
            {
                GameManager.control.settings.masterVolume = sliders[1].value;
                Debug.Log(sliders[1].value);
            }
            else if (value == "Music Volume")
            {
                GameManager.control.settings.musicVolume = sliders[2].value;
                Debug.Log(sliders[2].value);
            }

            GameManager.control.ChangeSettings();
        }

        public void InputValue(string value)
        {
            if (value == "Pixel Light Count")
            {
                int count;
                // Text that is not a valid int, including an overflowing number, leaves the
                // previous pixelLightCount unchanged. ChangeSettings is still called.
                if (int.TryParse(inputs[0].text, out count))
                    GameManager.control.settings.pixelLightCount = count;
            }

            GameManager.control.ChangeSettings();
        }

        public void DropdownValue(string value)
        {
            if (value == "Health")
            {
                // Stores the selected option index of the dropdown as the setting.
                GameManager.control.settings.healthBar = dropdowns[0].value;
            }
            else if(value == "Difficulty")
            {
                GameManager.control.settings.difficulty = dropdowns[1].value;
            }

            GameManager.control.ChangeSettings();
        }
    }
}
