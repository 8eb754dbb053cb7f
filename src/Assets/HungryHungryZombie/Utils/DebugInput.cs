/*
 * On-screen input diagnostic drawn on each GUI pass. It lists connected gamepads, shows every key
 * code held now, reports which of Axis1 to Axis20 pass a 0.2 dead zone, and keeps a growing list
 * of every key ever seen. Layout uses one moving label rectangle whose y advances 20 pixels per
 * line.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugInput : MonoBehaviour
{
    private List<KeyCode> m_vDetectedKeys = new List<KeyCode>();
    
    private Rect m_rectGUI;
    private Vector2 m_vGUIPosition;
    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.JoystickButton0))
        {
            
        }
    }
    
    void OnGUI()
    {
        if(Player.singleton)
        {
        	// Shows the player's controller index near the right edge.
        	GUI.Label(new Rect(Screen.width-20, 50, 200, 20), Player.singleton.ControllerIdx.ToString());
        }
    
        string[] joystickList = Input.GetJoystickNames();
        m_rectGUI = new Rect(50,50,400,20);
        m_vGUIPosition = new Vector2(50,50);
        m_rectGUI.position = m_vGUIPosition;
        GUI.Label(m_rectGUI, "GamePads: "+joystickList.Length.ToString());
        //Print list
        for (int i = 0; i < joystickList.Length; i++)
        {
            m_vGUIPosition.y += 20;
            m_rectGUI.position = m_vGUIPosition;
            GUI.Label(m_rectGUI, "-" + joystickList[i]);
        }
        
        if (Input.anyKey)
        {
            //Iterate through each keycode            
            for (int i = 0; i < 512; i++)
            {
                if (Input.GetKey((KeyCode)i))
                {
                    PrintKeyGUI((KeyCode)i);
                }
            }
        }

        for (int i = 1; i <= 20; i++)
        {
            DebugAxis("Axis" + i.ToString(), 0.2f);
        }

        // Second column for the remembered keys. When a column reaches 50 pixels from the bottom,
        // the next one starts 200 pixels to the right, back at the top.
        m_vGUIPosition = new Vector2(300,50);
        m_rectGUI.position = m_vGUIPosition;
       
        GUI.Label(m_rectGUI, "Buttons Detected: " + m_vDetectedKeys.Count.ToString());
        foreach (KeyCode key in m_vDetectedKeys)
        {
            PrintKeyGUI(key);
            
            if(m_vGUIPosition.y >= Screen.height - 50)
            {
                m_vGUIPosition = new Vector2(m_rectGUI.position.x + 200, 50);
                m_rectGUI.position = m_vGUIPosition;
            }
        }
    }
    
    private void DebugAxis(string sAxisName,float fThreshold)
    {
        float fvalue = Input.GetAxis(sAxisName);
        if (fvalue > fThreshold)
        {
            PrintKeyGUI(sAxisName, "pos");    
        }
        else if (fvalue < -fThreshold)
        {
            PrintKeyGUI(sAxisName, "neg"); 
        }
    }
    
    private void PrintKeyGUI(KeyCode key)
    {
        if (m_vDetectedKeys.Contains(key) == false)
        {
            m_vDetectedKeys.Add(key);
        }
        
        // Adds the key once, then prints its code as hex with at least two digits, so Space (32)
        // shows as 0x20: Space.
        PrintKeyGUI( "0x" + ((int)key).ToString("X2"), key.ToString());
    }
    
    private void PrintKeyGUI(string strKey, string strButton)
    {
        m_vGUIPosition.y += 20;
        m_rectGUI.position = m_vGUIPosition;
        GUI.Label(m_rectGUI, strKey + ": " + strButton);    
    }
    
}
