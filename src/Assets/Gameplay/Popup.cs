/*
 * A floating score popup: it drifts from its spawn point in a random horizontal direction, slows
 * each frame, and destroys itself after LifeTime seconds.
 */
using UnityEngine;

public class Popup : MonoBehaviour {
        public float LifeTime = 1.5f;
        public CubeText Text;
        public TextMesh[] SimpleText;
       
       
        private Vector3 velocity;
        private float ttl;
       
        private Color[] org_color;        
       
        private Transform m_COTransform;
       
        private void Start()
        {
               
                m_COTransform = transform;
                // A random unit vector scaled to 1.6, with y zeroed, so the drift is horizontal
                // and at most 1.6 units per second.
                velocity = Random.onUnitSphere * 1.6f;
                velocity.y = 0;
                ttl = LifeTime;
               
                // localize velocity variable to viewable space
                velocity = GameCamera.singleton.FixPopupVelocity(m_COTransform.position, velocity, 0.1f);
               
                // Cache color
                org_color = new Color[SimpleText.Length];
                for(int i = 0; i != SimpleText.Length; i++)
                {
                        if (SimpleText[i] != null)
                        {
                                org_color[i] = SimpleText[i].color;
                        }
                }
        }
       
        private void Update()
        {
                m_COTransform.position += velocity * Time.deltaTime;
                ttl -= Time.deltaTime;
                if (ttl <= 0)
                {
                        Destroy(gameObject);
                }
                // Velocity shrinks by 4% each frame; e.g. after 60 frames it is about 9% of its
                // starting value.
                velocity *= 0.96f;
               
                if (TSingleton<Stage>.singleton._BonusStage)
                {
                        // In bonus stages the popup is turned to the camera's rotation every
                        // frame.
                        m_COTransform.rotation = GameCamera.singleton.Rotation;
                }
        }
       
        public void setValue(int points)
        {
                Text.Generate("+" + points.ToString());
                if (Text.animation != null)
                {
                        // Starts the StarBonus animation at a random point so several popups do
                        // not animate in step.
                        Text.animation["StarBonus"].normalizedTime = Random.value;
                }
        }
}
