/*
 * Drives the in-game HUD. Awake registers this instance as GameManager.gui and gathers the virtual
 * cameras under cameraParent. Start hides the item slot and fades in. Update rereads ammo, keys,
 * health and reputation from GameManager.control every frame. The item slot, camera, notes,
 * answers, progress and timer change only through the public methods. UpdateItem sets the medkit
 * and showAmmo flags that UpdateAmmo reads each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using Menus;

using Cinemachine;
public class GameGuiManager : MonoBehaviour {
	public Image health;
	public Image health2;
	public Image damage;
	public Sprite healSprite;

	public List<Sprite> noteSprites;
	public List<Sprite> itemSprites;

	public TextMeshProUGUI ammoText;
	public TextMeshProUGUI ammoInClipText;
	public TextMeshProUGUI keysText;
	public TextMeshProUGUI specialKeysText;
	public TextMeshProUGUI repText;
	public TextMeshProUGUI timerText;
	public TextMeshProUGUI levelText;
	public GameObject note;
	public TextMeshProUGUI noteTitleText;
	public TextMeshProUGUI noteBodyText;
	public List<TextMeshProUGUI> answers;
	public Slider progressSlider;
	public Image item;
	public Image itemBullet;
	public Image itemClip;
	private bool medkit;
	private bool showAmmo;
	public Image dark;
	public float fadeFromStartTime;
	public float fadeFromStartSmoothing;
	public Color fadeFromStart = Color.black;
	public Transform cameraParent;
	public CinemachineVirtualCamera[] cameras;
	public int currentCamera = -1;
	void Awake() {
		GameManager.gui = this;
		cameras = cameraParent.GetComponentsInChildren<CinemachineVirtualCamera>();
	}
	void Start() {
		UpdateItem(-1);
		StartCoroutine(FadeFrom(fadeFromStartTime,fadeFromStartSmoothing,fadeFromStart));
	}
	/// <summary>
	/// Makes cameras[id] the live Cinemachine camera by giving it priority 10 and all others 9. A
	/// repeat call with the current id returns early. id must index the array gathered in Awake.
	/// </summary>
	public void UpdateCamera(int id) {
		if(currentCamera==id) {
			return;
		}
		foreach(CinemachineVirtualCamera cam in cameras) {
			cam.Priority = 9;
		}
		cameras[id].Priority = 10;
		currentCamera = id;
	}
	/// <summary>
	/// An id of -1 hides the slot, and other ids index itemSprites. Id 1 then swaps in the current
	/// gun's own sprite. Only ids 1 and 2 turn on the ammo readout, and 2 shows the medkit count.
	/// </summary>
	public void UpdateItem(int id) {
		// Item Sprite
		if(id==-1) {
			item.enabled = false;
			showAmmo = false;
		}
		else {
			item.enabled = true;
			item.sprite = itemSprites[id];
			// Gun is 1
			// Medkit is 2
			if(id==1) {
				item.sprite = GameManager.control.guns[GameManager.control.playerData.gun].itemSprite;
				medkit = false;
				showAmmo = true;
			}
			else if(id == 2) {
				medkit = true;
				showAmmo = true;
			}
			else {
				medkit = false;
				showAmmo = false;
			}
		}
	}
	void UpdateAmmo() {
		if(showAmmo) {
			// Ammo
			if(medkit) {
				ammoInClipText.text = GameManager.control.playerData.healAmmo.ToString();
				ammoText.text = "";
				itemBullet.enabled = true;
				itemClip.enabled = false;
				itemBullet.sprite = healSprite;
			}
			else {
				itemBullet.enabled = true;
				itemClip.enabled = true;
				itemBullet.sprite = GameManager.control.guns[GameManager.control.playerData.gun].ammoSprite;
				// With showAmmoAsClips on and a gun that does not reload per bullet, reserve ammo
				// is shown as whole clips by integer division. For example, 95 rounds at 30 per
				// clip shows 3. Otherwise the raw count is shown with the bullet sprite.
				itemClip.sprite = (GameManager.control.guns[GameManager.control.playerData.gun].reloadPerBullet == true || GameManager.control.settings.showAmmoAsClips==false) ? GameManager.control.guns[GameManager.control.playerData.gun].ammoSprite : GameManager.control.guns[GameManager.control.playerData.gun].clipSprite;
				if(GameManager.control.settings.showAmmoAsClips && GameManager.control.guns[GameManager.control.playerData.gun].reloadPerBullet==false) {
					ammoText.text = (GameManager.control.playerData.ammo[GameManager.control.playerData.gun]/GameManager.control.guns[GameManager.control.playerData.gun].ammoPerClip).ToString();
				}
				else {
					ammoText.text = GameManager.control.playerData.ammo[GameManager.control.playerData.gun].ToString();
				}
				ammoInClipText.text = GameManager.control.playerData.ammoInClip[GameManager.control.playerData.gun].ToString();
			}
		}
		else {
			itemBullet.enabled = false;
			itemClip.enabled = false;
			ammoInClipText.text = "";
			ammoText.text = "";
		}
	}
	void UpdateKeys() {
		// Keys
		keysText.text = "x "+GameManager.control.playerData.keys;
		specialKeysText.text = "x "+GameManager.control.playerData.specialKeys;
	}
	void UpdateHealth() {
		// Health
		if(GameManager.control.settings.healthBar==0) {
			health.gameObject.SetActive(true);
			health2.gameObject.SetActive(false);
			// Health is treated as 0 to 100. For example, 75 health gives fill 0.75, green 0.75
			// and red 0.25.
			health.fillAmount =  GameManager.control.playerData.health*0.01f;
			Color c = health.color;
			c.g = GameManager.control.playerData.health*0.01f;
			c.r = 1-GameManager.control.playerData.health*0.01f;
			health.color = c;
		}
		else if(GameManager.control.settings.healthBar==1) {
			health.gameObject.SetActive(false);
			health2.gameObject.SetActive(true);
			health2.fillAmount = GameManager.control.playerData.health * 0.01f;
			Color c = health2.color;
			c.g = GameManager.control.playerData.health * 0.01f;
			c.r = 1-GameManager.control.playerData.health * 0.01f;
			health2.color = c;
		}
		else if(GameManager.control.settings.healthBar==2) {
			health.gameObject.SetActive(false);
			health2.gameObject.SetActive(false);
		}
		if(GameManager.control.settings.showScreenBlood) {
			Color c = Color.white;
			// The blood overlay's alpha is 0.75 at 0 health and falls to 0 near 56 health
			// (0.75/0.01333).
			c.a = 0.75f-GameManager.control.playerData.health*0.01333f;
			damage.color = c;
		}
	}
	void UpdateRep() {
		repText.text = GameManager.control.playerData.reputation.ToString();
	}
	/// <summary>
	/// Fills and shows the note panel, switches MenuManager to menu 1 and unlocks the cursor. id
	/// indexes noteSprites. CloseNote undoes this with menu -1.
	/// </summary>
	public void OpenNote(string title, string body, int id) {
		note.transform.GetChild(0).GetComponent<Image>().sprite = noteSprites[id];
		noteTitleText.text = title;
		noteBodyText.text = body;
		note.SetActive(true);
		GetComponent<MenuManager>().ChangeMenu(1);
		Debug.Log("Opened Note");
		Time.timeScale = 0;
		Time.timeScale = 1;
		Cursor.lockState = CursorLockMode.None;
	}
	public void CloseNote() {
		Time.timeScale = 1;
		note.SetActive(false);
		GetComponent<MenuManager>().ChangeMenu(-1);
		Debug.Log("Closed Note");
	}
	public void OpenDialogAnswers(List<string> names) {
		// Numbers the choices from 1, so names must not outnumber the answer labels.
		for(int i = 0; i < names.Count; i++) {
			answers[i].text = (i+1)+". "+names[i];
		}
	}
	public void CloseDialogAnswers() {
		foreach(TextMeshProUGUI m in answers) {
			m.text = "";
		}
	}
	public void UpdateProgress(float progress) {
		progressSlider.value = progress;
	}
	public void UpdateTimer(string time, string level) {
		timerText.text = time;
		levelText.text = level;
	}
	/// <summary>
	/// Raises the overlay alpha by smoothing each step, waiting smoothing/time seconds, until it
	/// reaches 2. It then clears loading and loads level. Smoothing 0.1 with time 1 gives about 20
	/// steps 0.1 s apart. smoothing must be above zero for the loop to end.
	/// </summary>
	public IEnumerator FadeTo(float time, float smoothing, Color color, string level) {
		dark.gameObject.SetActive(true);
		for(float i = 0; i < 2; i+=smoothing) {
			color.a = i;
			dark.color = color;
			yield return new WaitForSeconds(smoothing/time);
		}
		GameManager.control.loading = false;
		StartCoroutine(GameManager.control.GoToScene(level,1));

	}
	public IEnumerator FadeFrom(float time, float smoothing, Color color) {
		// Lowers alpha from 1 down past -1 with the same timing, then hides the overlay.
		for(float i = 1; i > -1; i-=smoothing) {
			color.a = i;
			dark.color = color;
			yield return new WaitForSeconds(smoothing/time);
		}
		dark.gameObject.SetActive(false);
	}
	void Update() {
		UpdateAmmo();
		UpdateKeys();
		UpdateHealth();
		UpdateRep();
	}
}
