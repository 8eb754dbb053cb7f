/*
 * Gamepad button component whose Enabled property only stores a flag, initially true.
 */
using UnityEngine;

public class DialogGamePadButton : TDialogComponent
{
    // Public fields
    public TextMesh _Text;

    // Private fields
    private bool m_bEnabled = true;

    // Properties
    public override bool Enabled { get { return m_bEnabled; } set { m_bEnabled = value; } }
}
