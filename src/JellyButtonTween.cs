/*
 * Gives a tk2d UI item an elastic press effect through HOTween: on press it scales to onDownScale
 * times its rest scale, and on release it springs back. FENCY mode scales the sprite on this
 * object, while CHILD mode scales the target transform's localScale. The rest scale is captured
 * once in Awake, handlers are added on enable and removed on disable, and isTweeningUp with
 * isInternalTweenInProgress keeps overlapping tweens from stacking.
 */
using UnityEngine;
using Holoville.HOTween;

public class JellyButtonTween : tk2dUIBaseItemControl
{
  public enum TWEEN_MODE {
    FENCY, CHILD,
  }

  private const string TWEEN_KEY = "BUTTON_TWEEN_";

  public TWEEN_MODE mode;

  [SerializeField]
  private bool useOnReleaseInsteadOfOnUp;

  public bool UseOnReleaseInsteadOfOnUp {
    get { return useOnReleaseInsteadOfOnUp; }
  }

  public float onDownScale = 0.9f;
  public float tweenDuration = 1.3f;

  /// <summary>
  /// Holds the direction of the last tween; because it starts true, a release with no press before
  /// it does nothing.
  /// </summary>
  private bool isTweeningUp = true;
  private bool isInternalTweenInProgress;
  public Transform target;
  private Vector3 targetUpScale;

  private tk2dBaseSprite targetSprite;

  void Awake() {
    InitData();
  }

  void OnEnable()
  {
    if (uiItem)
    {
      uiItem.OnDown += ButtonDown;
      if (useOnReleaseInsteadOfOnUp) {
        uiItem.OnRelease += ButtonUp;
      }
      else {
        uiItem.OnUp += ButtonUp;
      }
    }
    isInternalTweenInProgress = false;
    isTweeningUp = true;
    // Snaps to rest scale when re-enabled, so a tween cut short by disabling doesn't leave the
    // button shrunk or waiting for its release.
    SetUpScale();
  }
  
  void OnDisable()
  {
    if (uiItem)
    {
      uiItem.OnDown -= ButtonDown;
      if (useOnReleaseInsteadOfOnUp) {
        uiItem.OnRelease -= ButtonUp;
      }
      else {
        uiItem.OnUp -= ButtonUp;
      }
    }
  }
  
  void ButtonDown()
  {
    // A zero or negative duration snaps the scale instead of tweening.
    if (tweenDuration <= 0.0f) {
      SetDownScale();
    }
    else {
      // Snaps to rest scale first, so every press tween starts from the same size.
      SetUpScale();
      TweenButton(false);
      isInternalTweenInProgress = true;
    }
  }
  
  void ButtonUp()
  {
    if (tweenDuration <= 0.0f) {
      SetUpScale();
    }
    else {
      TweenButton(true);
      isInternalTweenInProgress = true;
    }
  }

  void TweenButton(bool isForUp) {
    // Repeated presses or releases in the same direction are ignored, and a running tween is
    // jumped to its end before the reverse one starts. The id is built from the object name, so
    // buttons with the same name share it.
    if (isTweeningUp == isForUp) {
      return;
    }
    
    if (isInternalTweenInProgress) {
      HOTween.Complete(TWEEN_KEY + gameObject.name);
    }
    
    isTweeningUp = isForUp;

    var desitationScale = Vector3.zero;
    desitationScale = isForUp ? targetUpScale : targetUpScale * onDownScale;
    var parms = new TweenParms().Id(TWEEN_KEY + gameObject.name).Ease(EaseType.EaseOutElastic, 1.2f, 0.15f)
      .OnComplete(OnCompleteTween);

    switch (mode) {
    case TWEEN_MODE.FENCY:
      parms.Prop("scale", desitationScale);
      HOTween.To(targetSprite, tweenDuration, parms);
      break;
    case TWEEN_MODE.CHILD:
      parms.Prop ("localScale", desitationScale);
      HOTween.To(target, tweenDuration, parms);
      break;
    }
  }

  void OnCompleteTween() {
    isInternalTweenInProgress = false;
  }

  /// <summary>
  /// Change this only while disabled, so that OnDisable removes the same event that OnEnable added.
  /// </summary>
  public void InternalSetUseOnReleaseInsteadOfOnUp(bool state) {
    useOnReleaseInsteadOfOnUp = state;
  }
  
  private void SetUpScale() {
    switch (mode) {
    case TWEEN_MODE.FENCY:
      targetSprite.scale = targetUpScale;
      break;
    case TWEEN_MODE.CHILD:
      target.localScale = targetUpScale;
      break;
    }
  }
  
  private void SetDownScale() {
    switch (mode) {
    case TWEEN_MODE.FENCY:
      targetSprite.scale = targetUpScale * onDownScale;
      break;
    case TWEEN_MODE.CHILD:
      target.localScale = targetUpScale * onDownScale;
      break;
    }
  }

  /// <summary>
  /// CHILD mode needs target assigned before Awake, and FENCY mode needs a tk2dBaseSprite on this
  /// object.
  /// </summary>
  void InitData() {
    switch (mode) {
    case TWEEN_MODE.FENCY:
      targetSprite = GetComponent<tk2dBaseSprite>();
      targetUpScale = targetSprite.scale;
      break;
    case TWEEN_MODE.CHILD:
      targetUpScale = target.localScale;
      break;
    }
  }
}
