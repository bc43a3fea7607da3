/*
 * Shows the translated guide text in a speech bubble for 5 seconds when triggered, then ignores
 * further triggers for 3 seconds.
 */
using UnityEngine;

public class GuideTriggerObject : TriggerObject 
{
	public string	guideText = string.Empty;

	protected override void Start()
	{
		base.Start();

		// Until Start has run, guideText holds the untranslated value.
		guideText = LocalizeManager.Translate( guideText );
	}

	public override void OnTrigger()
	{
		if( m_IsIgonreTrigger )
			return;

		// The bubble is placed on a "head_dummy" child, or on the object itself if there is none.
		Transform dummy = transform.Find("head_dummy");
		if( dummy == null )
			dummy = transform;

		SpeechBubble.CreateSpeech(dummy, guideText, 5.0f);
		SetIgnoreTrigger(3.0f);
	}
}
