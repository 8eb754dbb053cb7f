/*
 * Turns the object toward the game camera every frame, in the editor as well. On bonus stages it
 * copies the camera's rotation. Otherwise it looks along the line from the camera with the x
 * component removed, so it turns only about the x axis.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FixedBillboard : MonoBehaviour
{
	Transform m_Target;
	Transform m_CoTransform;

	private Vector3 TargetPosition
	{
		get
		{
			if (!m_Target)
			{
				if (GameCamera.singleton)
				{
					m_Target = GameCamera.singleton.MainCameraTransform;
				}
				else if (Camera.main)
				{
					m_Target = Camera.main.transform;
				}
			}

			return m_Target.position;
		}
	}

	private Vector3 Position
	{
		get
		{
			if (!m_CoTransform)
			{
				m_CoTransform = transform;
			}

			return m_CoTransform.position;
		}
	}
	
	void Update()
	{
		if( TSingleton<Stage>.IsSingletonCreated && TSingleton<Stage>.singleton._BonusStage )
        {
            if (!m_CoTransform)
            {
                m_CoTransform = transform;
            }
            m_CoTransform.rotation = GameCamera.singleton.Rotation; 
        }
        else
        {
		// Reading Position also caches m_CoTransform, which the rotation line below relies on.
		Vector3 dir = Position - TargetPosition;
		dir.x = 0f;

		Vector3 upVector = (dir.z > 0f) ? Vector3.up : -Vector3.up;

		m_CoTransform.rotation = Quaternion.LookRotation(dir, upVector);
    }
	}
}
