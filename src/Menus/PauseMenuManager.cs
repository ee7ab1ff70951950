/*
 * Registers itself with GameManager on Awake, then toggles a pause overlay each time the Cancel
 * button is pressed. Pausing shows the overlay, frees and shows the cursor, selects menu 0 on the
 * sibling MenuManager and freezes time. Unpausing restores time, hides the overlay and passes -1
 * to ChangeMenu. Saving and scene changes are handed to GameManager.control.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Menus
{
    public class PauseMenuManager : MonoBehaviour
    {
        public GameObject PauseMenu;
        public bool IsPaused = false;
        private void Awake()
        {
            GameManager.pauseMenu = this;
        }

        public void Pause()
        {
            Time.timeScale = 1;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            PauseMenu.SetActive(true);
            GetComponent<MenuManager>().ChangeMenu(0);
            Debug.Log("Player has paused the game");
            IsPaused = true;
            // A time scale of zero halts scaled time and physics while the menu is open; UnPause
            // and MainMenu set it back to 1.
            Time.timeScale = 0;
        }

        public void UnPause()
        {
            Time.timeScale = 1;
            Cursor.lockState = CursorLockMode.None;
            Time.timeScale = 1;
            IsPaused = false;
            PauseMenu.SetActive(false);
            GetComponent<MenuManager>().ChangeMenu(-1);
            Debug.Log("Player has unpaused the game");
        }

        public void MainMenu()
        {
            // Time scale carries over between scenes in Unity, so it is reset here before loading
            // the main menu.
            Time.timeScale = 1;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            StartCoroutine(GameManager.control.GoToScene("MainMenu", 0));
        }

        void Update()
        {
            // IsPaused decides which action a Cancel press triggers, so each press flips between
            // the two states.
            if (!IsPaused && Input.GetButtonDown("Cancel"))
            {
                Pause();
            }
            else if (IsPaused && Input.GetButtonDown("Cancel"))
            {
                UnPause();
            }
        }

        public void Save(bool json)
        {
            Debug.Log("Started save from Pause Menu.");
            GameManager.control.Save(json);
            // After saving, the menu closes and play resumes.
            UnPause();
        }

        public void GoToScene( string scene)
        {
            StartCoroutine(GameManager.control.GoToScene(scene, 0));
        }
    }
}
