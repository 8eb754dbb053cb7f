/*
 * Places one VIP object at a random child position of this object when a promotion offers a VIP on
 * the currently selected stage. The children serve as spawn points and are shown as gizmo icons in
 * the editor.
 */
using UnityEngine;

public class VipServer : MonoBehaviour
{

    public GameObject VipPrefab;

	void Start ()
    {
        if (Promocje.singleton != null && Promocje.singleton.isVipAvailable())
        {
            int stage = Promocje.singleton.getVipStage();

            if (GameSettings.SelectedStage == stage)
            {
                PlaceVip();
            }
        }

	}

    void PlaceVip()
    {
        // Without child spawn points nothing is placed.
        if(gameObject.transform.childCount == 0)
        {
            return;
        }

        // Random.Range with int arguments excludes the upper bound, so any child index can be
        // chosen.
        int index =  UnityEngine.Random.Range(0,gameObject.transform.childCount);
        GameObject obj = (GameObject)Instantiate(VipPrefab, gameObject.transform.GetChild(index).position, Quaternion.identity);
    }

    void OnDrawGizmos()
    {
        for (int i = 0; i != gameObject.transform.childCount; ++i)
        {
            Gizmos.DrawIcon(gameObject.transform.GetChild(i).position, "vip_icon.png");
        }
    }

 
}
