/*
 * Subclass of BtnSelectCard that adds no members or overrides of its own.
 */
using UnityEngine;

public class BtnSelectCardAll : BtnSelectCard {
}
