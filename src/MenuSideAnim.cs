/*
 * Holds a top flag and a distance as inspector settings, nothing else.
 */
using UnityEngine;
using DG.Tweening;

public class MenuSideAnim : MonoBehaviour
{
    [SerializeField] bool _isTop = true;
    [SerializeField] float _distance = 830;
}
