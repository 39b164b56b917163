/*
 * Serializable record pairing a waste with a garbage bin and an error flag, set once in the
 * constructor and exposed only through read-only properties.
 */
using UnityEngine;

[System.Serializable]
public class ActionPlayer
{
    [SerializeField] private Waste waste;
    [SerializeField] private Garbage garbage;
    [SerializeField] private bool error;

    public ActionPlayer(Waste waste, Garbage garbage, bool error)
    {
        this.waste = waste;
        this.garbage = garbage;
        this.error = error;
    }

    public Waste Waste => this.waste;
    public Garbage Garbage => this.garbage;
    public bool Error => this.error;


}
