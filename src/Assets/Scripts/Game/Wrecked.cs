using UnityEngine;

// The wreck of a destroyed ship (PlayerWingman._WingmanWrecked).
public class Wrecked : MonoBehaviour
{
}
