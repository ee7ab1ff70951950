/*
 * Switches menu screens and camera views: ChangeMenu(id) lifts camera id to priority 10 over the
 * rest at 9 so Cinemachine shows it, moves this object to marker id and shows only menus[id].
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Cinemachine;

namespace Menus{
    public class MenuManager : MonoBehaviour
    {
        public List<GameObject> menus = new List<GameObject>();

        private ScrollRect scroll;

        public Transform cameraParent;
        public Transform posParent;
        private CinemachineVirtualCamera[] cameras;

        public List<GameObject> hideOnMenuOpen;

        private void Start() {
            scroll = GetComponent<ScrollRect>();
            cameras = cameraParent.GetComponentsInChildren<CinemachineVirtualCamera>();
        }

        public void ChangeMenu(int id){
            // With no posParent set, the cameras and this object's position are left alone and
            // only the menus change.
            if(posParent != null){
                foreach(CinemachineVirtualCamera c in cameras)
                    c.Priority = 9;

                if(id >= 0 && id<cameras.Length)
                    cameras[id].Priority = 10;
                else
                    cameras[0].Priority = 10;

                if(id >= 0 && id<posParent.childCount)
                    transform.position = posParent.GetChild(id).position;
                else
                    transform.position = posParent.GetChild(0).position;
            }
            
            for(int i = 0; i < menus.Count; i++){
                menus[i].SetActive(false);
            }

            foreach(GameObject o in hideOnMenuOpen){
                o.SetActive(false);
            }

            // An id with no menu, such as -1, shows no menu and restores hideOnMenuOpen, while the
            // cameras and marker fall back to index 0.
            if(id < 0 || id > menus.Count-1){
                foreach(GameObject o in hideOnMenuOpen){
                    o.SetActive(true);
                }
            }else{
                menus[id].SetActive(true);
            }
        }
    }
}
