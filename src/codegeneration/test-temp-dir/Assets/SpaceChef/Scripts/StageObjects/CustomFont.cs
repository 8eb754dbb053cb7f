/*
 * Builds a character table from a text font layout of key=value tokens, converting pixel values to
 * fractions of the texture size, and looks characters up by code. The table is built from the
 * inspector context menu. FindCharacter falls back to unknownCharacter when a code is not found.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One glyph, with position, size and offsets stored as texture fractions; y is measured from the
/// bottom.
/// </summary>
[Serializable]
public class Character
{
	public int id;

	public string ch;

	public float x;

	public float y;

	public float w;

	public float h;

	public float u;

	public float v;

	public float offset_x;

	public float offset_y;

	public float xadvance;
}
[ExecuteInEditMode]
public class CustomFont : MonoBehaviour
{
	public TextAsset Layout;

	public List<Character> chars = new List<Character>();

	public Material material;

	public float spaceSize = 0.1f;

	public string unsupportedCharAs = "?";

	public Character unknownCharacter;

	private float texture_width;

	private float texture_height;

	[ContextMenu("Parse Layout")]
	private void ParseLayout()
	{
		// Splitting on spaces, '=' and line breaks puts each value in the token right after its
		// key; "x=10 y=20" becomes x, 10, y, 20. Empty tokens match no key.
		char[] separator = new char[4] { ' ', '=', '\r', '\n' };
		string[] array = Layout.text.Split(separator);
		chars.Clear();
		int num = 0;
		Character character = null;
		for (; num < array.Length; num++)
		{
			if (array[num] == "char")
			{
				character = new Character();
			}
			// scaleW and scaleH must come before the char lines, because each division uses the
			// texture size that has been read so far.
			if (array[num] == "scaleW")
			{
				texture_width = int.Parse(array[num + 1]);
			}
			if (array[num] == "scaleH")
			{
				texture_height = int.Parse(array[num + 1]);
			}
			if (character == null)
			{
				continue;
			}
			if (array[num] == "id")
			{
				character.id = int.Parse(array[num + 1]);
				character.ch = string.Empty;
				character.ch += (char)character.id;
			}
			if (array[num] == "x")
			{
				character.x = (float)int.Parse(array[num + 1]) / texture_width;
			}
			if (array[num] == "y")
			{
				// For example, y = 0 on a texture 512 high gives 1.
				character.y = 1f - (float)int.Parse(array[num + 1]) / texture_height;
			}
			if (array[num] == "width")
			{
				character.u = (float)int.Parse(array[num + 1]) / texture_width;
				character.w = (float)int.Parse(array[num + 1]) / texture_width * 1f;
			}
			if (array[num] == "height")
			{
				character.v = (float)int.Parse(array[num + 1]) / texture_height;
				character.h = (float)int.Parse(array[num + 1]) / texture_height * 1f;
			}
			if (array[num] == "xoffset")
			{
				// The space character (code 32) uses spaceSize instead of the layout's x offset.
				if (character.id == 32)
				{
					character.offset_x = spaceSize;
				}
				else
				{
					character.offset_x = (float)int.Parse(array[num + 1]) / texture_width;
				}
			}
			if (array[num] == "yoffset")
			{
				character.offset_y = (float)int.Parse(array[num + 1]) / texture_height * 1f;
			}
			if (array[num] == "xadvance")
			{
				character.xadvance = (float)int.Parse(array[num + 1]) / texture_width;
			}
			// A glyph joins the list when its chnl key is seen. Keys after chnl on the same line
			// still change that same object until the next char token.
			if (array[num] == "chnl")
			{
				chars.Add(character);
			}
		}
		if (unsupportedCharAs.Length <= 0)
		{
			return;
		}
		// Uses the first character of unsupportedCharAs; if several entries match, the last one
		// wins. An empty string returns early, which leaves unknownCharacter unchanged and skips
		// the space fix-up.
		int val = unsupportedCharAs[0];
		foreach (Character @char in chars)
		{
			if (@char.id == val)
			{
				unknownCharacter = @char;
			}
			if (@char.id == 32)
			{
				@char.offset_x = spaceSize;
			}
		}
	}

	/// <summary>
	/// Linear search that returns the first glyph with a matching code, otherwise unknownCharacter.
	/// </summary>
	public Character FindCharacter(int val)
	{
		Character result = unknownCharacter;
		for (int i = 0; i < chars.Count; i++)
		{
			if (chars[i].id == val)
			{
				result = chars[i];
				break;
			}
		}
		return result;
	}
}
