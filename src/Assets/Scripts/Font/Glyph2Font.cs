/*
 * Editor tool that reads a text glyph description and fills the font's character table, then
 * refreshes a TextMesh on this object to show the result. Doit, run from the component's context
 * menu, splits the text into tokens, reads a few header values and one CharacterInfo per charId
 * record, and scales the geometry by Skala.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Glyph2Font : MonoBehaviour
{
    public TextAsset glyph;
    public Font font;
    private int lineHeight;
    private int charsCount;
    public float Skala = 1;
// Use this for initialization
void Start () {
        
    }	

    [ContextMenu("Do it")]
    void Doit()
    {
        List<CharacterInfo> cinfos = new List<CharacterInfo>();
        char[] sp = new char[] { '#', '(', '=', ' ', ')', ',' };
        // Adjacent separators produce empty tokens, which is why the record parser below steps
        // over fixed counts of entries.
        string[] wrss = glyph.text.Split(sp);

        // The index advances at the top of each pass, so token 0 is never examined and any
        // unrecognised token is simply passed over.
        for (int i = 0; i < wrss.Length - 1; )
        {
            i++;

            if (wrss[i] == "fontSize") { i++; continue; }
            if (wrss[i] == "lineHeight") { i++; lineHeight = int.Parse(wrss[i]); continue; }
            if (wrss[i] == "baseLine") { i++; continue; }
            if (wrss[i] == "textureWidth") { i++; continue; }
            if (wrss[i] == "textureHeight") { i++; continue; }
            // This array is later replaced by the collected list, so the final table holds one
            // entry per parsed charId record.
            if (wrss[i] == "charsCount") { i++; charsCount = int.Parse(wrss[i]); font.characterInfo = new CharacterInfo[charsCount]; continue; }
            if (wrss[i] == "charId")
            {
                Vector2 topLeft = Vector2.zero;
                Vector2 rightBottom = Vector2.zero;
                Vector2 wh = Vector2.zero;
                int offset;
                int Y;
                int C;
                int id;
                // Each fixed run of increments skips key names and empty tokens, so a record laid
                // out differently throws while parsing or when reading past the end of the array.
                i++;
                id = int.Parse(wrss[i]);
                i++;
                i++;
                i++;
                i++;
                topLeft.x = float.Parse(wrss[i]);
                i++;
                i++;
                topLeft.y = float.Parse(wrss[i]);
                i++;
                i++;
                i++;
                i++;
                i++;
                rightBottom.x = float.Parse(wrss[i]);
                i++;
                i++;
                rightBottom.y = float.Parse(wrss[i]);
                i++;
                i++;
                i++;
                i++;
                i++;
                wh.x = float.Parse(wrss[i]);
                i++;
                i++;
                wh.y = float.Parse(wrss[i]);
                i++;
                i++;
                i++;
                i++;
                offset = int.Parse(wrss[i]);
                i++;
                i++;
                i++;
                Y = int.Parse(wrss[i]);
                i++;
                i++;
                i++;
                C = int.Parse(wrss[i]);
                i++;

                CharacterInfo ch;
                ch = new CharacterInfo();
                ch.index = id;
                ch.uv.xMin = topLeft.x;
                ch.uv.xMax = rightBottom.x;
                ch.uv.yMin = topLeft.y;
                ch.uv.yMax = rightBottom.y;
                // With Skala 2: offset 3 and Y 10 give center (4.4, -20), width 12 gives 22.4,
                // advance C 10 gives 18.4; the height is negated.
                ch.vert.center = new Vector2(offset -0.8f,-Y) * Skala ;
                ch.vert.width = (wh.x-0.8f) * Skala;
                ch.vert.height = -wh.y *Skala;
                ch.width =  (C-0.8f)  * Skala;
                cinfos.Add(ch);
                continue;
            }
        }
        font.characterInfo = cinfos.ToArray();
        TextMesh textMesh= GetComponent<TextMesh>();
        
        // Clearing first means the following assignment always changes the text.
        textMesh.text= string.Empty;
            
            textMesh.text="ABCDEFGHUJKLMNOPRTQW1234567890ŚĆĘÓŁ_简体中文开始游戏高分排行榜选项工作人员帮助退出难度模式容易敌较少低的任务指标等一般困更多下关返回择你战机速：慢防护好快差STAGE LC<N>12345678点数单发射击联导弹激光URVIO改变语言声音乐效BM:接受P是否？K!×{0}额外加总得卡X结束级别完成未FHDY%不错可以很非常极了上天眷顾个质被救制和创意监主程序设计师&amp;市场营销量保证附试验()";

        
    }

    

}
