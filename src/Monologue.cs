/*
 * Shows a speech bubble. Speak wraps the text at 130 and sizes the frame, then springs it open,
 * waits for a time that grows with the string length, fades it out over 0.5 s and destroys the
 * object.
 */
using UnityEngine;
using Pelvato;

public class Monologue : Obj
{
	public Text text;
	BorderImage img;
	float len;
	public override void OnAwake ()
	{
		img = GetComponent<BorderImage> ();
	}

	public void Speak(string str)
	{
		bHide = false;
		text.text = str;
		text.SplitString (130);
		img.SetMeshScale(Mathf.Max(text.width+6,15), text.height+9);
		x = 0;
		y = text.height/2 + 30;
		SetScale (0.001f, 1, 1);

		// A 50-character string stays 2.4 s here and 1.5 s otherwise.
		if (Res.lang == 2)	// Japanese
			len = str.Length * 0.02f + 1.4f;
		else
			len = str.Length * 0.01f + 1f;

		color = Util.Color (0x80FFFFFF);

		AddTween (new TweenScale(1,1,1, 0.27f, Tween.spring)
			.Next (new TweenDelay (len)
				.Next (new TweenAlpha (0, 0.5f, null)
					.EndEvent (delegate(object[] a) {Destroy(gameObject);})
				)
			)
		);
	}
}
