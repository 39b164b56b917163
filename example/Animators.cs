// The animator controllers Unity's .controller assets would hold (states, clip lengths, end events, triggers), as data.
using UnityEngine;

public static class Animators
{
    static AnimatorController Named(string name, AnimatorController c) { c.name = name; return c; }

    // ModeUIManager's animator (PanelConfiguration plays it too): its clips' end events call ModeUIManager's methods.
    public static readonly AnimatorController UI = Named("UIAnim", new AnimatorController("idle")
        .State("StartButton_idle")
        .State("StartPlay", 0.7f, "PlayStartGame", "idle")
        .State("Fade", 0.5f, "FinFadeSelectPanel")
        .State("DeFade", 0.5f, null, "idle")
        .State("tutoriel", 1f, null, "idle")
        .State("ChargementArcade", 1f, null, "idle")
        .State("Remediation", 1f, null, "idle")
        .State("TransitionPoubelles", 1f, null, "idle")
        .State("FinNormale", 3f, "EndLoadingFelicitation")
        .State("Felicitations", 3f, "EndLoadingFelicitation"));

    // A bin's appearance: it pops in when created; hides through "Disparition_Anim_Garbage" to "HidenGarbage".
    public static readonly AnimatorController Garbage = Named("GarbageApparition", new AnimatorController("Apparition_Anim_Garbage")
        .State("Apparition_Anim_Garbage", 0.5f, null, "Idle_Garbage")
        .State("Idle_Garbage")
        .State("Warning_Anim_Garbage", 1f, null, "Disparition_Anim_Garbage")
        .State("Disparition_Anim_Garbage", 0.5f, null, "HidenGarbage")
        .State("HidenGarbage")
        .Trigger("Appear", "Apparition_Anim_Garbage")
        .Trigger("Disappear", "Disparition_Anim_Garbage")
        .Trigger("End", "Disparition_Anim_Garbage")
        .Trigger("RandomizeWarning", "Warning_Anim_Garbage"));

    // A bin's sorting feedback.
    public static readonly AnimatorController GarbageFeedback = Named("GarbageFeedback", new AnimatorController("Idle")
        .State("Valid_Sort", 0.5f, null, "Idle")
        .State("Wrong_Sort", 0.5f, null, "Idle")
        .Trigger("valid_sort", "Valid_Sort")
        .Trigger("wrong_sort", "Wrong_Sort"));

    // The points shown above a bin.
    public static readonly AnimatorController GarbageScore = Named("GarbageScore", new AnimatorController("Idle")
        .State("Score_InGarbage", 0.8f, null, "Idle")
        .Trigger("inGarbage", "Score_InGarbage"));

    // An on/off switch (SwitchAnim).
    public static readonly AnimatorController Switch = Named("Switch", new AnimatorController("Switch_Off")
        .State("Switch_On", 0.3f)
        .When("ON", 1, "Switch_On")
        .When("ON", 0, "Switch_Off"));

    // A loading checkbox (CheckboxManagerUI): spins until ticked.
    public static readonly AnimatorController Checkbox = Named("Checkbox", new AnimatorController("loading")
        .State("loading", 1f, null, "loading")
        .State("loading_idle"));

    // A floating waste of the solo home screen (Home_Waste2D_Interaction's FloatAnim).
    public static readonly AnimatorController FloatingWaste = Named("FloatingWaste", new AnimatorController("Float_Idle")
        .State("Float_1", 2f, null, "Float_1")
        .State("Float_2", 2.5f, null, "Float_2")
        .When("FloatAnim", 1, "Float_1")
        .When("FloatAnim", 2, "Float_2"));
}
