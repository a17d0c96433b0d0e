/*
 * Shows the stage-start banner. Init caches the goal-slot components and hides everything. Set or
 * SetEpisode then fills the stage, target, best-score and episode widgets, and ShowAnimation
 * slides them in, holds them, slides them out to x = -13 and notifies PlaySceneHandler. Init must
 * run before the blocker path of SetEpisode, because the icons, states and texts arrays it uses
 * are built only there.
 */
using System;
using UnityEngine;
using System.Linq;
using Holoville.HOTween;
using Data;

public class StartInfo : MonoBehaviour
{
	public tk2dTextMesh stageText;
	public tk2dTextMesh targetText;
	public tk2dTextMesh stageBestScoreText;

	// Episode Start Info
	public GameObject[] objBlockers;
	public GameObject blockerTarget;
	public tk2dTextMesh touchLimit;
	public GameObject episode;
	public tk2dTextMesh episodeName;
	public tk2dSprite episodeIcon;

	/// <summary>
	/// Captured in Awake from the scene layout and restored by Init, since each banner run ends
	/// with the widgets moved to x = -13.
	/// </summary>
	Vector3 stageTextStartPos;
	Vector3 targetTextStartPos;
	Vector3 stageBestScoreTextStartPos;
	Vector3 episodeStartPos;
	Vector3 blockerTargetStartPos;

	/// <summary>
	/// Kept so that OnDisable can kill a banner sequence that is still running.
	/// </summary>
	Holoville.HOTween.Sequence animationStageStartseq;

	tk2dSprite[] icons;
	tk2dSprite[] states;
	tk2dTextMesh[] texts;


	void Awake()
	{
		stageTextStartPos = stageText.transform.localPosition;
		targetTextStartPos = targetText.transform.localPosition;
		stageBestScoreTextStartPos = stageBestScoreText.transform.localPosition;
		episodeStartPos = episode.transform.localPosition;
		blockerTargetStartPos = blockerTarget.transform.localPosition;
	}

	void OnDisable()
	{
		if( animationStageStartseq != null ) {
			Holoville.HOTween.HOTween.Kill( animationStageStartseq );
		}
	}

	// =============================================================================== //
	// Public
	// =============================================================================== //
	public void Init()
	{
		transform.localPosition = new Vector3( 0, 1, 0 );
		stageText.transform.localPosition = stageTextStartPos;
		targetText.transform.localPosition = targetTextStartPos;
		stageBestScoreText.transform.localPosition = stageBestScoreTextStartPos;
		episode.transform.localPosition = episodeStartPos;
		blockerTarget.transform.localPosition = blockerTargetStartPos;
		blockerTarget.SetActive( false );

		stageText.gameObject.SetActive( false );
		targetText.gameObject.SetActive( false );
		stageBestScoreText.gameObject.SetActive( false );
		episode.SetActive( false );

		// The child lookups run once; later Init calls reuse the arrays, which stay parallel to
		// objBlockers by index.
		if (icons == null)
		{
			var cnt = objBlockers.Length;
			icons = new tk2dSprite[cnt];
			states = new tk2dSprite[cnt];
			texts = new tk2dTextMesh[cnt];
			
			for (int i = 0; i < cnt; i++)
			{
				icons[i] = objBlockers[i].transform.Find ("Icon").GetComponent<tk2dSprite>();
				states[i] = objBlockers[i].transform.Find ("Icon/State").GetComponent<tk2dSprite>();
				texts[i] = objBlockers[i].transform.Find ("Text").GetComponent<tk2dTextMesh>();
			}
		}
	}
	public void Set( string _targetText, int stageNum )
	{
		// 스테이지 표시
		stageText.scale = new Vector3( 1.2f, 1.2f, 1f );
		stageText.text = string.Format( "Stage {0}", stageNum );
		targetText.text = _targetText;

		stageText.Commit();
		targetText.Commit();
		targetText.gameObject.SetActive( true );
		stageText.gameObject.SetActive( true );

		ShowAnimation();
	}
	public void SetEpisode( string _targetText, int stageNum, EpisodePackage episodePackage, int _touchLimit, BlockerMission blockerMission )
	{
		PriveLio.Diagnostics.Debugger.Assert( episodePackage != null, "StartInfo.SetEpisode : episodePackage is null" );
		PriveLio.Diagnostics.Debugger.Assert( blockerMission != null, "StartInfo.SetEpisode : blockerMission is null" );

		transform.localPosition = Vector3.zero;
		// Episode 0 uses a stage-only key. Stage 5 reads Stage5_BestScore, while episode 2 stage 5
		// reads Episode2_Stage5_BestScore; a missing key reads as 0.
		string bestScoreKey = episodePackage.num == 0 ? string.Format( "Stage{0}_BestScore", stageNum )
			: string.Format("Episode{0}_Stage{1}_BestScore", episodePackage.num, stageNum);
		if( episodePackage.isScoreGame ) {
			episodeName.text = episodePackage.display;
			
			stageText.text = string.Format( "Stage {0}", stageNum );
			stageText.Commit();
			stageText.gameObject.SetActive( true );

			stageText.scale = new Vector3( 0.84f, 0.84f, 1f );
			targetText.text = _targetText;
			targetText.Commit();
			targetText.gameObject.SetActive( true );

			int bestScore = PlayerPrefs.GetInt(bestScoreKey, 0);
			// Only argument 1 is formatted. N0 gives group separators and no decimals, so 12345
			// shows as "Best 12,345" under a culture that uses commas.
			stageBestScoreText.text = string.Format( "Best {1:N0}", stageNum, bestScore );
			
			stageBestScoreText.Commit();
			stageBestScoreText.gameObject.SetActive( true );
		}
		else {
			// Non-score episodes put the stage number in the episode title and show the goal row
			// instead of the stage text.
			episodeName.text	= string.Format( "{0}  Stage {1}", episodePackage.display, stageNum );
			stageText.gameObject.SetActive( false );
			blockerTarget.SetActive( true );

			// Hiding every slot first clears any left over from a mission that had more blockers.
			ResetGoalUI();
			ReArrangeGoalUI( blockerMission, _touchLimit );
		}

		episodeName.Commit();
		episodeIcon.spriteName = "icon_ep_" + episodePackage.name;
		episode.SetActive( true );

		ShowAnimation();
        
	}

	// =============================================================================== //
	// Private
	// =============================================================================== //
	void ResetGoalUI()
	{
		for( int i = 0; i < objBlockers.Length; i++ )
		{
			objBlockers[i].SetActive( false );
		}
	}
	void ReArrangeGoalUI( BlockerMission blockerMission, int _touchLimit )
	{
		PriveLio.Diagnostics.Debugger.Assert(blockerMission != null, "StartInfo.ReArrangeGoalUI : blockerMission is null");

		var blockers = blockerMission.blockers;
		var blockerKeys = blockers.Keys.ToArray();
		
		// Starting at 1.3 - 1.3 * count and stepping by 2.6 centres the row on x = 0: three
		// blockers sit at -2.6, 0 and 2.6.
		float left = ( -1.3f * blockers.Count ) + 1.3f;
		Vector3 _pivot = new Vector3( left, 0, 0 );
		
		touchLimit.text = "Move " + _touchLimit;
		touchLimit.Commit();

		// A single blocker skips the centred layout and uses a fixed slot beside the move count.
		if( blockerKeys.Length == 1 ) {
			touchLimit.transform.localPosition = new Vector3( -0.53f, -0.99f, -1 );
			_pivot = new Vector3( 2.06f, 1.28f, 0 );
		} else {
			// With several blockers, the move label's x is half its rendered width.
			touchLimit.transform.localPosition = new Vector3( touchLimit.GetComponent<Renderer>().bounds.size.x * 0.5f, -0.99f, -1 );
		}

		// Slots are filled in dictionary key order, and objBlockers must have at least as many
		// entries as there are keys.
		for (int i = 0; i < blockerKeys.Length; i++)
		{
			objBlockers[ i ].SetActive( true );
			objBlockers[ i ].transform.localPosition = _pivot;
			_pivot.x += 2.6f;

			string[] spriteArr;
			
			// Positive keys take their sprite names from BlockControl, and zero or negative keys
			// from LayeredBlockControl. Index 0 is the icon and index 1 an optional overlay, which
			// is hidden when empty.
			if( blockerKeys[ i ] > 0 ) {
				spriteArr = BlockControl.GetSprite( blockerKeys[ i ] );
            } else {
				spriteArr = LayeredBlockControl.GetSprite( blockerKeys[ i ] );
            }

			PriveLio.Diagnostics.Debugger.Assert( spriteArr[ 0 ] != string.Empty, "BlockerMission.ReArrangeGoalUI- " + blockerKeys[ i ] );

			icons[ i ].spriteName = spriteArr[ 0 ];
			
			if( spriteArr[ 1 ] != string.Empty )
			{
				states[i].gameObject.SetActive(true);
				states[ i ].spriteName = spriteArr[ 1 ];

			}
			else
			{
				states[i].gameObject.SetActive(false);
			}

			// Shows the first value stored for this blocker key.
			texts[ i ].text = blockers[blockerKeys[i]][0].ToString();
			texts[ i ].Commit();
		}
	}

	void ShowAnimation()
	{		
		// Completing any tweens still on these transforms snaps them to their end state, so the
		// new sequence does not fight an earlier run.
		HOTween.Complete( episode.transform );
		HOTween.Complete( stageText.transform );
		HOTween.Complete( targetText.transform );
		HOTween.Complete( stageBestScoreText.transform );
		HOTween.Complete( blockerTarget.transform );

		animationStageStartseq = new Holoville.HOTween.Sequence( new Holoville.HOTween.SequenceParms().OnComplete ( ()=> { 
			Scene.SendMessage<PlaySceneHandler> ( "OnCompleteAnimationStageStart" );
		}));

		// Stage text slides to x = 0 from 0 s, and the episode, target and goal row follow from
		// 0.7 s, each over 0.5 s. The best score fades in from 0 s and out from 2.4 s. Everything
		// slides to x = -13 from 2.5 s, and with the 0.3 s pad OnComplete fires at 3.3 s.
		animationStageStartseq.Insert( 0, GetTweenerPosition( stageText.transform, 0 ) );
		animationStageStartseq.Insert( 0.7f, GetTweenerPosition( episode.transform, 0 ) );
		animationStageStartseq.Insert( 0.7f, GetTweenerPosition( targetText.transform, 0 ) );
		animationStageStartseq.Insert( 0.7f, GetTweenerPosition ( blockerTarget.transform, 0 ) );

		// Zeroing alpha first makes the fade-in start from invisible, even when an earlier run
		// left the text opaque.
		Color tempColor = stageBestScoreText.color;
		tempColor.a = 0;
		stageBestScoreText.color = tempColor;
		animationStageStartseq.Insert( 0, GetTweenerColor( stageBestScoreText, 1 ) );
		animationStageStartseq.Insert( 2.5f, GetTweenerPosition( episode.transform, -13 ) );
		animationStageStartseq.Insert( 2.5f, GetTweenerPosition( stageText.transform, -13 ) );
		animationStageStartseq.Insert( 2.5f, GetTweenerPosition( targetText.transform, -13 ) );
		animationStageStartseq.Insert ( 2.5f, GetTweenerPosition ( blockerTarget.transform, -13 ) );
		animationStageStartseq.Insert( 2.4f, GetTweenerColor( stageBestScoreText, 0 ) );


		animationStageStartseq.AppendInterval( 0.3f );
		animationStageStartseq.Play();
	}

	Holoville.HOTween.Tweener GetTweenerPosition( Transform target, float posX )
	{
		PriveLio.Diagnostics.Debugger.Assert( target != null, "StartInfo.GetTweenerPosition : target is null" );

		Vector3 targetPos = target.localPosition;
		targetPos.x = posX;

		// Only x changes; y and z keep their current values, and each tween lasts 0.5 s.
		return HOTween.To( target, 0.5f, new TweenParms().Prop( "localPosition", targetPos ) );
	}
	Holoville.HOTween.Tweener GetTweenerColor( tk2dTextMesh target, float colorAlpha )
	{
		PriveLio.Diagnostics.Debugger.Assert( target != null, "StartInfo.GetTweenerColor : target is null" );

		Color col = target.color;

		// Keeps the current RGB and tweens only the alpha to colorAlpha over 0.5 s.
		return HOTween.To( target, 0.5f, new TweenParms().Prop( "color", new Color( col.r, col.g, col.b, colorAlpha ) ) );
	}
}
