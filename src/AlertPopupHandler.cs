/*
 * Shows a yes/no alert whose wording, confirm button and outcome depend on the POPUP_TYPE given on
 * entry. Entry stores the type, sets the message and styles the confirm button, and leaving
 * restores the default button sprite. Confirm, no and escape each close the popup with an array of
 * the type, a bool that is true only on confirm, and false. For LOAD, confirming also starts the
 * play scene, and declining opens ConfirmPopup.
 */
using UnityEngine;


public class AlertPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
	[SerializeField]
	private Camera							cam;
	[SerializeField]
	private GameObject						curtain;

	public tk2dTextMesh						contentText;
	public tk2dTextMesh						confirmText;

	public GameObject						confirm;
	public GameObject						no;

	private int								coolTime = 0;

	public enum								POPUP_TYPE
	{
		LOAD,
		RATE,
		EXIT
	}

	private POPUP_TYPE						popupType;


	#region IHandlerBase implements

	public void DoDataExchange()
	{
	}

	#endregion


	#region IPopupWnd implements

	public void OnEnterPopup(object param)
	{
		// Expects an object array holding a POPUP_TYPE and then the message string; any other
		// shape fails on the cast or the index.
		object[] param_arr = param as object[];

		popupType = (POPUP_TYPE)param_arr[0];
		contentText.text = param_arr[1] as string;
		SetConfirmButton();
	}

	public void OnLeavePopup()
	{
		// Undoes the green background that RATE sets, so a later alert of another type shows the
		// main button again.
		tk2dSlicedSprite confirmSlicedSprite = confirm.transform.Find("Background").GetComponent<tk2dSlicedSprite>();
		if (confirmSlicedSprite != null)
			confirmSlicedSprite.spriteName = "btn_main";
	}

	#endregion

	private void OnClickNo()
	{
		BMSoundHelper.Play("button_click");
		object[] param = new object[]
			{
				popupType,
				false,
				false
			};
		switch (popupType)
		{
		case POPUP_TYPE.LOAD:
			Scene.ClosePopup("AlertPopup", param);
			Scene.ShowPopup("ConfirmPopup", param, null);
			break;
		default:
			Scene.ClosePopup("AlertPopup", param);
			break;
		}
	}

	private void OnClickConfirm()
	{
		BMSoundHelper.Play("button_click");

		object[] param = new object[]
			{
			popupType,
				true,
				false
			};

		switch (popupType)
		{
		case POPUP_TYPE.LOAD:
			Scene.ClosePopup("AlertPopup", param);
			// Closes the alert before the scene switch and passes LOAD and EPISODE to the play
			// scene.
			Scene.ChangeTo("PlayScene", new object[]
				{ PlaySceneHandler.PLAY_CONDITION.LOAD, PlaySceneHandler.PLAY_MODE.EPISODE });
			break;

		case POPUP_TYPE.RATE:
			PriveLio.Store.UncleBill.OpenStore();
			Scene.ClosePopup("AlertPopup", param);
			break;

		case POPUP_TYPE.EXIT:
			Scene.ClosePopup("AlertPopup", param);
			break;
		}




	}


	private void SetConfirmButton()
	{
		switch (popupType)
		{
		case POPUP_TYPE.LOAD:
			// Commit is needed for the tk2d text mesh to rebuild with the new text.
			confirmText.text = "Yes";
			confirmText.Commit();
			break;
			
		case POPUP_TYPE.RATE:
			confirmText.text = "Rate";
			confirmText.Commit();
			
			tk2dSlicedSprite confirmSlicedSprite = confirm.transform.Find("Background").GetComponent<tk2dSlicedSprite>();
			if (confirmSlicedSprite != null)
				confirmSlicedSprite.spriteName = "btn_green";
			break;
		case POPUP_TYPE.EXIT:
			confirmText.text = "Yes";
			confirmText.Commit();
			
			break;
		}



	}


	#region DeviceKey input handle

	/// <summary>
	/// Mirrors OnClickNo, but without the click sound.
	/// </summary>
	private void OnEscape()
	{
		object[] param = new object[]
			{
				popupType,
				false,
				false
			};
		switch (popupType)
		{
		case POPUP_TYPE.LOAD:
			Scene.ClosePopup("AlertPopup", param);
			Scene.ShowPopup("ConfirmPopup", param, null);
			break; 
		default:
			Scene.ClosePopup("AlertPopup", param);
			break;
		}
	}

	#endregion


}
