/*
 * Menu buttons call these methods, which pass each action on to GameManager.control; endless mode
 * runs that object's GoToScene coroutine on this component.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;

namespace Menus{
    public class MainMenuManager : MonoBehaviour
    {
        public void New(){
            GameManager.control.New();
        }

        public void Quit(){
            GameManager.control.Quit();
        }

        public void Load(bool json){
            GameManager.control.Load(json);
        }

        public void Endless(){
            StartCoroutine(GameManager.control.GoToScene("LEVEL ENDLESS", 0));
        }
    }
}
