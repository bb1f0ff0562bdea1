/*
 * Text wraps a TextMesh and is usually built through Make, which takes its font and size from
 * UFSettingData. An outline is drawn as four child TextMesh copies, offset by the outline size in
 * four directions and given their own material copies. The text, anchor and size setters re-sync
 * those children. SplitString wraps the string to a width by measuring the rendered result.
 */
using System;
using UnityEngine;

namespace Pelvato{
public sealed class Text : ObjGeneric< TextMesh>
{		
	
	public float _outlineSize = 0f;
	public float _fontSize = 12;
	public Color outlineColor = new Color(0,0,0);
	/// <summary>
	/// Children 0 to 3 of this transform are taken to be the outline copies.
	/// </summary>
	TextMesh[] outline = new TextMesh[4];
	Material[] outlineMaterial = new Material[4];
	
	public Text ()
	{
	}
	
	public static Text Make(string _str)
	{
		GameObject go = new GameObject(_str);
		go.AddComponent<TextMesh>();
		Text t = go.AddComponent<Text>();
		t.text = _str; 
		t.component.font = UFSettingData.a.font;
		t.GetComponent<Renderer>().material = UFSettingData.a.font.material;
		t.SetSize(UFSettingData.a.fontSize);
		return t;
	}

	public override Color color {
		get { return component.color; }
		set { component.color = value; }
	}
	
	public string text { 
		set{ 
				component.text = value;
				// Children are updated only while an outline exists, and they are read by child
				// index.
				if( _outlineSize> 0){
					for(int i = 0; i < 4; i++){
						outline[i] = transform.GetChild(i).GetComponent<TextMesh>();
						outline[i].text = value;
					}
				}
			}
		get{ 
			return component.text;
		}
	}


	public override TextAnchor anchor {
		get { return component.anchor; }
		set { 
			component.anchor = value;
			SetOutline(_outlineSize);
		}
	}	
	
	/// <summary>
	/// World-space width of the rendered mesh.
	/// </summary>
	public override float width{ get{return GetComponent<Renderer>().bounds.size.x;}}
	
	public void SetOutlineColor(Color _color)
	{
		SetOutline(_outlineSize, _color);
	}
	public void SetOutline(float _size)
	{
		
		SetOutline(_size, outlineColor);
	}

	void SetText(string str)
	{
	}
	public void SetOutline(float _size, Color _color)
	{
		outlineColor = _color;
		_outlineSize = _size;
		if( _size > 0){ 
			MeshRenderer mr = GetComponent<MeshRenderer>();
			// New children are created only when fewer than four exist; otherwise the first four
			// are reused.
			if( transform.childCount < 4){
				for(int i = 0; i < 4; i++ ){
					outline[i] = new GameObject("outline").AddComponent<TextMesh>();
					outline[i].transform.parent = transform;
				}


			}
			for(int i = 0; i < 4; i++ ){
				outline[i] = transform.GetChild(i).GetComponent<TextMesh>();
				outline[i].color = outlineColor;
				outline[i].text = component.text;

				outline[i].alignment = component.alignment;
					outline[i].anchor = component.anchor;
					outline[i].characterSize = component.characterSize;
					outline[i].font = component.font;
					outline[i].fontSize = component.fontSize;
					outline[i].fontStyle = component.fontStyle;
					outline[i].richText = component.richText;
					outline[i].tabSize = component.tabSize;
					outline[i].lineSpacing = component.lineSpacing;
					outline[i].offsetZ = component.offsetZ;
					
				// Each child gets its own copy of the material, and the copy it had before is destroyed.
				if (outlineMaterial[i] != null)
					Destroy(outlineMaterial[i]);
				outline[i].GetComponent<Renderer>().sharedMaterial = outlineMaterial[i] = new Material(GetComponent<Renderer>().sharedMaterial);
			}
			for(int i = 0; i < 4; i++ ){
				// C# keeps the sign of %, so i = 0 to 3 gives the offsets (-s,0), (0,-s), (s,0)
				// and (0,s).
				outline[i].transform.localPosition = new Vector3((i-1)%2*_size, i %2*(i-2)*_size, 0); 
				outline[i].color = outlineColor;
			}
		}else{
			// A size of zero or less destroys every child immediately, not only the outline
			// copies.
			for(int i = transform.childCount -1; i >= 0 ; i--)
				DestroyImmediate(transform.GetChild(i).gameObject);
		}
	}
	
	public void SplitString(float len){

		string str = text;
		text = string.Empty;
		
		int strIndex = 1;
		int spaceIndex = -1;
		int prev_endspace = 0;
		
		// Each pass either grows the prefix by one character while it fits within len, or breaks
		// the line. The length is capped below 2000.
		while (strIndex <= str.Length && strIndex < 2000){
			if (width < len){
				text = str.Substring(0, strIndex);
				strIndex++;
			}else{
				
				spaceIndex = text.LastIndexOf(' ');
				// If there is no space after the last break, a newline is inserted before the
				// character that overflowed. The same edit goes into str so that the indexes stay
				// aligned.
				if (spaceIndex <= prev_endspace){
					spaceIndex = strIndex - 2;
					
					text = text.Insert(spaceIndex, "\n");
					str = str.Insert(spaceIndex, "\n");
				}else{
					text = text.Remove(spaceIndex, 1).Insert(spaceIndex, "\n");
					str = str.Remove(spaceIndex, 1).Insert(spaceIndex, "\n");
				}
				prev_endspace = spaceIndex;
			}
		}
		
	}

	public void SetFont(string str)
	{
		Font f = (Font)Resources.Load(str);
		component.font = f;
		GetComponent<Renderer>().material = f.material;
	}

	public void SetSize(float _size){
		_fontSize = _size;
		// The glyph resolution follows the screen width, and characterSize cancels it out so the
		// displayed size follows _size. With size 12 and width 1080, fontSize is 84 and
		// characterSize is about 1.43.
		component.fontSize = (int)((_size+2) * Screen.width/180);
		component.characterSize = _size*10/component.fontSize;
		SetOutline(_outlineSize);
	}
	  
	public void Awake()
	{
		component = GetComponent<TextMesh>();
		SetSize(_fontSize);
		// Applies the stored size and anchor, which also rebuilds any outline, before OnAwake
		// runs.
		anchor = __anchor;
		OnAwake();
	}

	public static implicit operator string(Text tx)
        {
            return tx.text;
        }	
}
}
