using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FullInspector;

public class Interactable : BaseBehavior<FullSerializerSerializer>
{
	public List<Interaction> interactions;
	public List<Renderer> renderers = new List<Renderer> ();

	/// <summary>
	/// Parallel lists handed together to the popup, where index i in each belongs to the same
	/// interaction; OnInteract clears them on every call.
	/// </summary>
	private List<string> titles;
	private List<bool> isEnableds;
	private List<UnityEngine.Events.UnityAction> acts;

	ShaderManager sm;

	[HideInInspector]
	public Actor actor;
	[HideInInspector]
	public Transform tr;
	Rigidbody rg;
	Controllable ctrl;

	protected override void Awake () {
		base.Awake ();

		tr = transform;
		rg = GetComponent<Rigidbody> ();
		actor = GetComponent<Actor> ();

		titles = new List<string> ();
		isEnableds = new List<bool> ();
		acts = new List<UnityEngine.Events.UnityAction> ();
		// The object's own Renderer joins the highlight list only when there is something to
		// interact with, and is skipped if the inspector list already holds it.
		if (interactions != null && interactions.Count > 0) {
			Renderer renderer = GetComponent<Renderer> ();
			if (renderer && !renderers.Contains (renderer))
				renderers.Add (renderer);
		}
	}

	public virtual void Toggle (bool isOn)
	{
		if (interactions.Count <= 0)
			return;

		if (isOn) {
			// Reading Renderer.material gives each renderer its own material instance, so the
			// highlight does not change a shared material.
			for (int i = 0; i < renderers.Count; i++)
				renderers [i].material.SetColor ("_EmissionColor", new Color (.1f, .2f, 0f));
		} else {
			for (int i = 0; i < renderers.Count; i++)
				renderers [i].material.SetColor ("_EmissionColor", Color.black);
		}
	}

	public virtual void OnInteract (Controllable _ctrl)
	{
		if (interactions.Count <= 0)
			return;

		titles.Clear ();
		isEnableds.Clear ();
		acts.Clear ();

		UiControl.ins.r.interactBtn.SetActive(false);

		// With exactly one interaction there is no popup: the object sits on layer 0 for
		// interctionT seconds, then returns to layer 20, while the progress bar runs before Start.
		bool isSingle = interactions.Count == 1;
		for (int i = 0; i < interactions.Count; i++) {
			var item = interactions [i];

			if (isSingle) {
				gameObject.layer = 0;
				LeanTween.delayedCall (item.interctionT, () => {
					gameObject.layer = 20;
				});

				StartCoroutine (Jui.ins.IEnum_showProgress (JLang.Get("Processing", "진행중"), item.requiredTime, true, delegate {
					item.Start (this, _ctrl);
				}));
			} else {
				titles.Add (item.GetName());
				// item is declared inside the loop, so each popup entry's closure starts its own
				// interaction.
				acts.Add (delegate {
					StartCoroutine (Jui.ins.IEnum_showProgress (JLang.Get("Processing", "진행중"), item.requiredTime, true, delegate {
						item.Start (this, _ctrl);
					}));
				});
			}

			// Keeps isEnableds the same length as titles and acts, all entries enabled.
			if (!isSingle)
				isEnableds.Add (true);
		}


		if (!isSingle)
			Jui.ins.Show_selectPopup ("???", titles, isEnableds, acts);
	}

	public virtual IEnumerator IEnum_hold (Controllable _ctrl)
	{
		// Stored in a field because the loop reads the controller's rotation every frame.
		ctrl = _ctrl;
		rg.isKinematic = true;
		GetComponent<Collider> ().isTrigger = true;

		sm = ShaderManager.ins;
		float t = 0;
		bool canBePlaced = false;
		bool isSetAsCanBePlaced = true;
		bool isSetAsCanBePlacedNot = true;
		while (true) {
			if (Input.GetKey (KeyCode.I) && canBePlaced)
				break;

			tr.rotation = ctrl.tr.rotation;
			t += Time.deltaTime;
			// Placement state is checked every tenth of a second; the paired flags make
			// ToggleCanbePlacedShader run only when the state changes, not on every check.
			if (t > .1f) {
				t = 0;
				canBePlaced = true;
				if (canBePlaced) {
					isSetAsCanBePlaced = true;
					if (isSetAsCanBePlacedNot) {
						isSetAsCanBePlacedNot = false;
						ToggleCanbePlacedShader (true);
					}
				} else {
					isSetAsCanBePlacedNot = true;
					if (isSetAsCanBePlaced) {
						isSetAsCanBePlaced = false;
						ToggleCanbePlacedShader (false);
					}
				}
			}
			yield return null;
		}
		// Physics comes back only after the loop breaks on the key press.
		rg.isKinematic = false;
		GetComponent<Collider> ().isTrigger = false;
	}

	void ToggleCanbePlacedShader (bool canBePlaced)
	{

	}
}
