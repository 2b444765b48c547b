using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes object by object, named, tagged, layered and ordered as the scripts look them up.
/// Missing art is a blank placeholder: plain materials, clips and meshes.
/// </summary>
public static class levelBuilder {

	public static GameObject make (string name, Transform parent, Vector3 localPos, params Type[] components) {
		GameObject g = new GameObject(name, components);
		g.transform.SetParent(parent, false);
		g.transform.localPosition = localPos;
		return g;
	}

	public static GameObject make (string name, Transform parent, params Type[] components) {
		return make(name, parent, Vector3.zero, components);
	}

	public static Material material (string name, Color tint) {
		Material m = new Material(name);
		m.color = tint;
		m.SetColor("_TintColor", tint);
		m.SetColor("_EmissionColor", Color.black);
		return m;
	}

	public static AudioClip[] clips (int count) {
		AudioClip[] a = new AudioClip[count];
		for (int i = 0; i < count; i++) {
			a[i] = new AudioClip();
			a[i].name = "clip" + i;
		}
		return a;
	}

	/// <summary>Level 0: the start menu, its confirm, erase and level-select pages, the loading fade and the event system.</summary>
	public static void mainMenu () {
		GameObject menu = make("mainMenu", null, typeof(AudioSource));
		menu.AddComponent<menuFunction_script>().sounds = clips(2);
		GameObject start = make("startMenu", menu.transform, typeof(RectTransform));
		foreach (string b in new[] { "newGameButton", "continueButton", "selectLevelButton", "eraseProgressionButton" }) {
			make(b, start.transform, typeof(RectTransform), typeof(Button));
		}
		make("confirmMenu", menu.transform, typeof(RectTransform)).SetActive(false);
		make("eraseProgressionMenu", menu.transform, typeof(RectTransform)).SetActive(false);
		GameObject select = make("selectLevelMenu", menu.transform, typeof(RectTransform));
		for (int i = 1; i <= 5; i++) {
			make("level" + i + "Button", select.transform, typeof(RectTransform), typeof(Button));
		}
		select.SetActive(false);
		loadingScreen();
	}

	static void loadingScreen () {
		GameObject fade = make("loadingFade", null, typeof(RectTransform), typeof(Image));
		fade.AddComponent<loadingFade_script>();
		make("EventSystem", null);
	}
}
