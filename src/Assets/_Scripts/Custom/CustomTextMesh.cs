using UnityEngine;
using System.Collections.Generic;

// Requires a MeshFilter component (function automatically adds it if
//   not already attached to game object)
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class CustomTextMesh : MonoBehaviour 
{
	// default text to display on screen
	public string defaultText;
	// font to use
	public CustomFont customFont;
	
	public CustomTextCase textCase;
	
	// size of the characters (line height)
	public float size = 10;
	
	// space between characters in a line
	public float spaceMultiplier = 1f;
	
	// distance between lines
	public float lineSpacing;
	
	// distance between each consecutive characters
	public float characterSpacing;
	
	// position of origin of the mesh
	public TextAnchor anchor = TextAnchor.MiddleCenter;
	
	// text alignment (left, center, right)
	public TextAlignment align = TextAlignment.Center;
	
	List<Character> chars;
	
	// mesh filter
	MeshFilter meshFilter;
	Mesh mesh;
	
	// "cursor" - used as karetka to put our character vertices
	Vector3 karetka = Vector3.zero;
	// offsets to the mesh according to TextAnchor setting
	// used to get centerOffset (position in container without offset for vertexes!)
	Vector3 centerOffset = Vector3.zero;
	
	// if any settings above are changed,
	//   we have to update the mesh - these help us check it
	float previousSize = 0;
	float previousLineSpacing = 0;
	float previousCharacterSpacing = 0;
	TextAnchor previousAnchor;
	
	// reference to the TextMesh attached
	TextMesh textMesh;
	
	// private backing field for text property
	string text_local;
	
	public string text
	{
		get
		{
			return text_local;
		}
		// The setter runs SetText, which replaces text_local with the upper- or lower-cased
		// string. The getter therefore returns the cased text, not the assigned value.
		set
		{
			text_local = value;
			SetText(text_local);
		}
	}
	
	Texture textureDirt = null;
	
	// Use this for initialization
	void Awake () 
	{
		// The text is stored without casing and no mesh is built here. The first build happens in
		// Start, after customFont.chars is available.
		text_local = defaultText;
		textMesh = gameObject.GetComponent<TextMesh>();
		
		if(renderer.sharedMaterial && renderer.sharedMaterial.HasProperty("_DirtTex"))
		{
			textureDirt = renderer.sharedMaterial.GetTexture("_DirtTex");
		}
	}
	
	void Start() 
	{
		// With a TextMesh attached, no mesh is generated at all. SetText then passes the text to
		// the TextMesh instead.
		if(!textMesh)
		{
			chars = customFont.chars;
			
			// load a font if we didn't assign it already
			if(!renderer.sharedMaterial)
			{
				renderer.sharedMaterial = customFont.material;
			}
			
			// can help avoid nasty black line side effects - not sure if works
			renderer.sharedMaterial.mainTexture.mipMapBias = -0.75f;
			
			if(!mesh)
			{
				mesh = new Mesh();
				meshFilter = GetComponent<MeshFilter>();
				// The mesh is only built here when none exists yet. Later rebuilds go through
				// SetText.
				UpdateText();
			}
		}
	}
	
	public void SetText(string txt)
	{
		// txt must not be null, because ToLower and ToUpper are called on it.
		if(textCase == CustomTextCase.Lower)
		{
			txt = txt.ToLower();
		}
		else if(textCase == CustomTextCase.Upper)
		{
			txt = txt.ToUpper();
		}
		
		if(textMesh)
		{
			Texture textMeshTexture = renderer.sharedMaterial.mainTexture;
			
			// manage dirt mask for textMesh
			if(textureDirt != null)
			{
				// This keeps the dirt mask tiling in step with the main texture. For example, a
				// 512 px main texture over a 256 px dirt texture gives a scale of 2.
				Vector2 textureScale = new Vector2((float)textMeshTexture.width / (float)textureDirt.width, (float)textMeshTexture.height / (float)textureDirt.height);
				renderer.sharedMaterial.SetTextureScale("_DirtTex", textureScale);
			}
			
			textMesh.text = text_local = txt;
		}
		else
		{
			text_local = txt;
			
			UpdateText();
		}
	}
	
	[ContextMenu("Update Text")]
	void UpdateText()
	{
		// just in case this will be called from inspector first
		if(!meshFilter)
		{
			// When run from the context menu before Awake, text_local is still null, so it falls
			// back to defaultText.
			if(text_local == null)
			{
				text_local = defaultText;
			}
			meshFilter = GetComponent<MeshFilter>();
		}
		
		if(!meshFilter)
		{
			return;
		}
		
		chars = customFont.chars;
		
		if(!mesh)
		{
			mesh = new Mesh();
			meshFilter = GetComponent<MeshFilter>();
		}
		
		mesh.Clear();
		
		// Now these are the record lists we will use to build the mesh for text
		//-----------------------------------------------------------------------
		
		// MESH: Vertices - you will always need to make these
		List<Vector3> vertices = new List<Vector3>();
		
		// MESH: Normals - for lighting - only really needed if you have a lighting / shining material, but always good practice :)
		List<Vector3> normals = new List<Vector3>();
		
		// MESH: Colors array - not always needed, but you won't always be using a transparent shader either
		List<Color> colors = new List<Color>();
		
		// MESH: UV array - not always needed, but you won't always be using a transparent shader either
		List<Vector2> uvs = new List<Vector2>();
		
		// MESH: Triangles - you will always need to make these
		List<int> triangles = new List<int>();
		
		// quad dimensions of a single character are always from 0,0,0
		//   to 1,-1,0 being only character width/height replaces it,
		//   simple :) this way we can reuse the quad for all characters,
		//   we just use the right uv and apply transform based on that
		
		// local field holding values of vertices to help
		Vector3 vtmp = Vector3.zero;
		
		// for uvs
		Vector2 uvtmp = Vector2.zero;
		
		// reset karetka
		karetka = Vector3.zero;
		
		// dummy normal for all vertices
		Vector3 quadNormal = -Vector3.forward;
		
		Vector3 offsetVector = Vector3.zero;
		
		int index = 0;
		int indexLineStart = 0;
		float totalWidth = 0;
		
		// process all chars
		foreach(char ch in text_local)
		{
			// find one right
			Character character = customFont.FindCharacter(ch);
			
			// handle new line
			if(character.id == 63)
			{
				if(align == TextAlignment.Left)
				{
					offsetVector = -Vector3.zero;
				}
				else if(align == TextAlignment.Center)
				{
					offsetVector = -0.5f * Vector3.right;
				}
				else if(align == TextAlignment.Right)
				{
					offsetVector = -1.0f * Vector3.right;
				}
				
				for(int i = indexLineStart; i < vertices.Count; ++i)
				{
					vertices[i] += offsetVector * karetka.x;
				}
				
				// update total width if current width is larger and reset indexLineStart
				totalWidth = Mathf.Max(karetka.x, totalWidth);
				// This is the first vertex of the next line. It stays 0 until a line break follows
				// at least one character.
				indexLineStart = vertices.Count;
				
				//end of previou line - carriage return - move to start of next line
				karetka.x = 0;
				// Unlike the horizontal advance, this step is not multiplied by size.
				karetka.y -= lineSpacing + character.offset_y;
			}
			else
			{
				// offset vector - spacing between neighboring characters
				float charOffsetX = character.offset_x + characterSpacing;
				
				// space spacing multiplier
				if(character.id == 32)
				{
					charOffsetX *= spaceMultiplier;
				}
				
				offsetVector = new Vector3(charOffsetX, -character.offset_y, 0);
				
				// (char.w - offset.x) particular character offset corrections
				vtmp = new Vector3(0, 0, 0);
				// Each corner of the unit quad (0,0)…(0,-1) is scaled by the glyph's w/h, shifted
				// by its offset, then scaled by size. With w=0.5, charOffsetX=0.1, offset_y=0 and
				// size=10, corner (1,-1) lands at x=6, y=-10·h.
				vtmp.x *= character.w;
				vtmp.y *= character.h;
				vtmp += offsetVector;
				
				// char mesh quad normal
				normals.Add(quadNormal);
				// vertice
				vertices.Add(karetka + vtmp * size);
				
				vtmp = new Vector3(1, 0, 0);
				vtmp.x *= character.w;vtmp.y *= character.h;
				vtmp += offsetVector;
				// char mesh quad normal
				normals.Add(quadNormal);
				vertices.Add(karetka + vtmp * size);
				
				vtmp = new Vector3(1, -1, 0);
				vtmp.x *= character.w;vtmp.y *= character.h;
				vtmp += offsetVector;
				// char mesh quad normal
				normals.Add(quadNormal);
				vertices.Add(karetka + vtmp * size);
				
				vtmp = new Vector3(0, -1, 0);
				vtmp.x *= character.w;vtmp.y *= character.h;
				vtmp += offsetVector;
				// char mesh quad normal
				normals.Add(quadNormal);
				vertices.Add(karetka + vtmp * size);
				
				// uv left side
				uvtmp = new Vector2(character.x, character.y);
				uvs.Add(uvtmp);
				
				// uv right side
				uvtmp = new Vector2(character.x + character.u, character.y);
				uvs.Add(uvtmp);
				
				// uv right side bottom
				uvtmp = new Vector2(character.x + character.u, character.y - character.v);
				uvs.Add(uvtmp);
				
				// uv left side bottom
				uvtmp = new Vector2(character.x, character.y - character.v);
				uvs.Add(uvtmp);
				
				// triangles left bottom to right top
				triangles.Add(index);
				triangles.Add(index + 1);
				triangles.Add(index + 2);
				
				// triangles right top to left bottom
				triangles.Add(index);
				triangles.Add(index + 2);
				triangles.Add(index + 3);
				
				// adjust karetka to make space for another char
				karetka += Vector3.right * size * (character.w + charOffsetX);
				
				index += 4;
			}
		}
		
		// final new line handling
		if(indexLineStart > 0)
		{
			// last line in text - align
			if(align == TextAlignment.Left)
			{
				offsetVector = -Vector3.zero;
			}
			else if(align == TextAlignment.Center)
			{
				offsetVector = -0.5f * Vector3.right;
			}
			else if(align == TextAlignment.Right)
			{
				offsetVector = -1.0f * Vector3.right;
			}
			
			// move line characters
			for(int i = indexLineStart; i < vertices.Count; ++i)
			{
				vertices[i] += offsetVector * karetka.x;
			}
		}
		
		// update total width if current width is larger
		totalWidth = Mathf.Max(karetka.x, totalWidth);
		
		// fix TextAnchor
		offsetVector = Vector3.zero;
		
		// offset algorithms
		
		// offset to padding and arbitrary Y offset chosen for correct look
		float paddingVerticalCorrection = 0f;
		
		// same as above, but used when 2 lines of text are created by hand
		// if you for example enter text in format: "above\n\below" / "Above (enter) below"
		//   you will get two lines and manual center, so we need to adjust it
		float tripleSpacePaddingVerticalCorrection = 2f;
		
		// for center/middle alignments
		float middleCorrection = 1;
		
		switch(anchor)
		{
		case TextAnchor.MiddleLeft:
			// Every anchor case reads chars[0], so the font needs at least one character or this
			// throws.
			offsetVector.y = middleCorrection * size * chars[0].offset_y;
			// karetka.y is zero or negative after line breaks. Subtracting half of it raises the
			// block by half its height, and the Lower cases raise it by the full height.
			offsetVector.y -= (karetka.y * 0.5f);
			break;
			
		case TextAnchor.MiddleCenter:
			offsetVector.x = -0.5f * totalWidth;
			offsetVector.y = middleCorrection * size * chars[0].offset_y;
			offsetVector.y -= (karetka.y * 0.5f);
			break;
			
		case TextAnchor.MiddleRight:
			offsetVector.x = -1.0f * totalWidth;
			offsetVector.y = middleCorrection * size * chars[0].offset_y;
			offsetVector.y -= (karetka.y * 0.5f);
			break;
			
		case TextAnchor.LowerLeft:
			offsetVector.y = tripleSpacePaddingVerticalCorrection * size * chars[0].offset_y;
			offsetVector.y -= (karetka.y * 1.0f);
			break;
			
		case TextAnchor.LowerCenter:
			offsetVector.x = -0.5f * totalWidth;
			offsetVector.y = tripleSpacePaddingVerticalCorrection * size * chars[0].offset_y;
			offsetVector.y -= karetka.y * 1.0f;
			break;
			
		case TextAnchor.LowerRight:
			offsetVector.x = -1.0f * totalWidth; 
			offsetVector.y = tripleSpacePaddingVerticalCorrection * size * chars[0].offset_y;
			offsetVector.y -= karetka.y * 1.0f;
			break;
			
		case TextAnchor.UpperLeft:
			offsetVector.y = paddingVerticalCorrection * size * chars[0].offset_y;
			break;
			
		case TextAnchor.UpperCenter:
			offsetVector.x = -0.5f * totalWidth;
			offsetVector.y = paddingVerticalCorrection * size * chars[0].offset_y;
			break;
			
		case TextAnchor.UpperRight:
			offsetVector.x = -1.0f * totalWidth;
			offsetVector.y = paddingVerticalCorrection * size * chars[0].offset_y;
			break;
		}
		
		// one line of text correction
		offsetVector.y -= lineSpacing * size * chars[0].offset_y;
		
		// Multi-line text has already been aligned line by line, so the horizontal anchor shift is
		// dropped. Only the vertical shift remains.
		if(indexLineStart > 0)
		{
			offsetVector.x = 0;
		}
		
		// move text center to object center
		for(int i = 0; i < vertices.Count; ++i)
		{
			vertices[i] += offsetVector;
		}
		
		// Empty text leaves the cleared mesh in place, and it is still assigned to the filter
		// below.
		if(vertices.Count > 0)
		{
			// set the mesh finally after this awesomeness
			mesh.vertices = vertices.ToArray();
			
			// Get normal from main array - better to use custom normals, e.g. forward normal for every vertice...
			if(normals.Count > 0)
			{
				mesh.normals = normals.ToArray();
			}
			
			// Get colors from main array
			if(colors.Count > 0)
			{
				mesh.colors = colors.ToArray();
			}
			
			// Get UVs from main array
			if(uvs.Count > 0)
			{
				mesh.uv = uvs.ToArray();
			}
			
			// don't forget this sexy one
			mesh.triangles = triangles.ToArray();
			
			// update mesh calculations - haven't noticed too much difference, but
			//   is required for everything to work fine, trust me
			mesh.RecalculateBounds();
			// This replaces the normals set above.
			mesh.RecalculateNormals();
		}
		
		// get final center offset position off vertices
		offsetVector.y = 0f;
		// The horizontal centre uses half of karetka.x, which is the width of the last line only.
		centerOffset = offsetVector + (karetka * 0.5f);
		
		// finally cont... - ok this is kinda repeated thought
		//   process, it's funny how things even out at times
		meshFilter.mesh = mesh;
	}
	
	public Vector3 GetCenterPosition()
	{
		return transform.position + centerOffset;
	}
}
