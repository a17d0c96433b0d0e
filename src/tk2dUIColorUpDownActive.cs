using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using PriveLio.Diagnostics;



/// <summary>
/// Tints every tk2d sprite on the target while the item is pressed. Colours are captured once in
/// Start, so sprites added or recoloured later are not tracked.
/// </summary>
[RequireComponent(typeof(tk2dUIItem))]
public class tk2dUIColorUpDownActive : MonoBehaviour {
	
	private GameObject target; // Current Tweenner Object
	public tk2dBaseSprite buttonSprite;
	public float tweenDuration = 0.2f;
	public Color upColor = Color.white; // color of when it is on up state
	public Color downColor = Color.white; // color of when it is on down state
	
	// Each tkBaseSprite has a color value, so this is needed to save each former colors in the first place
	class Tk2dColorSprite {
		public tk2dBaseSprite tk2dSprite;
		public Color upColor = Color.white;
	}
	private List<Tk2dColorSprite> tk2dSprites = new List<Tk2dColorSprite>();
	
	
	// Use this for how it looks when it is active
	public Color UpColor {
		get {
			return upColor;
		}
		set {
			upColor = value;
		}
	}
	
	// Use this for initialization
	void Start () {
		SetColor();
	}
	
	/// <summary>
	/// The target is buttonSprite's object when set, otherwise this object. Only sprites on that
	/// one object are collected, since GetComponents does not search children.
	/// </summary>
	void SetColor()
	{
		if (buttonSprite != null)
			target = buttonSprite.gameObject;
		if (target == null)
			target = gameObject;
		
		tk2dBaseSprite[] sprites = target.GetComponents<tk2dBaseSprite>();
		
		foreach (tk2dBaseSprite sprite in sprites) {
			Tk2dColorSprite colorSprite = new Tk2dColorSprite();
			colorSprite.tk2dSprite = sprite;
			// The target's own sprite returns to UpColor rather than the colour it had at Start.
			if (colorSprite.tk2dSprite.gameObject == target.gameObject)
				colorSprite.upColor = UpColor;
			else
				colorSprite.upColor = sprite.color;
			tk2dSprites.Add(colorSprite);
		}
	}
	
	void OnEnable() {
		tk2dUIItem uiItem = GetComponent<tk2dUIItem>();
		if (uiItem != null) {
			uiItem.OnDownUIItem += OnDown;
			uiItem.OnUpUIItem += OnUp;
		}
	}
	
	void OnDisable() {
		tk2dUIItem uiItem = GetComponent<tk2dUIItem>();
		if (uiItem != null) {
			uiItem.OnDownUIItem -= OnDown;
			uiItem.OnUpUIItem -= OnUp;
		}
	}
	
	// when button is down
	void OnDown (tk2dUIItem item)
	{
		if (buttonSprite != null)
			buttonSprite.gameObject.SetActive(true);
		
		foreach (Tk2dColorSprite sprite in tk2dSprites) {
			// Kills any running colour tween first so a quick press and release never leaves two
			// tweens fighting over the same colour.
			HOTween.Kill(sprite.tk2dSprite);
			
			// Setting Colors for each children of the target button
			Color pressedColor = downColor * sprite.upColor; // Color.blend is just multiplying each values in color
			if (sprite.tk2dSprite.gameObject == target.gameObject)
				pressedColor = downColor;
			HOTween.To(sprite.tk2dSprite, tweenDuration, "color", pressedColor);
		}
	}
	
	// when button is up
	void OnUp(tk2dUIItem item)
	{
		foreach (Tk2dColorSprite sprite in tk2dSprites) {
			HOTween.Kill(sprite.tk2dSprite);
			// using delegate
			TweenParms parms = new TweenParms().Prop("color", sprite.upColor).
				OnComplete(()=>{
						// Each sprite's tween has its own callback, so with several sprites the
						// object is hidden once per completed tween.
						if (buttonSprite != null)
							buttonSprite.gameObject.SetActive(false);
				}
			);
			
			HOTween.To(sprite.tk2dSprite, tweenDuration, parms);
		}
	}
}
