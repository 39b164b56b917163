/*
 * Base class for the game's modes. ModeManager holds one current instance: it calls init once,
 * play every frame, and stop or stopAndNext to leave it. Subclasses signal completion through
 * modeFinished, and the manager responds by calling stopAndNext on the current mode. Conveyor
 * speeds are kept here and published through static events, so the conveyors follow whichever mode
 * is active.
 */
using System;
using UnityEngine;

public abstract class Mode
{    
    public static event Action<Mode> onModeStarted;
    protected void modeStarted()
    {
        if (onModeStarted != null)
        {
            onModeStarted(this);
        }
    }
    public static event Action<Mode> onModeIsFinish;
    protected void modeFinished()
    {
        if (onModeIsFinish != null)
        {
            onModeIsFinish(this);
        }
    }
    public static event Action<float> onChangeRadialSpeed;
    protected void radialSpeedChanged(float speed)
    {
        if (onChangeRadialSpeed != null)
        {
            onChangeRadialSpeed(speed);
        }
    }

    public static event Action<float> onChangeLinearSpeed;
    protected void linearSpeedChanged(float speed)
    {
        if (onChangeLinearSpeed != null)
        {
            onChangeLinearSpeed(speed);
        }
    }

    /// <summary>
    /// Number of wastes still expected in this mode. Subclasses set it, and each destroyed waste
    /// lowers it by one.
    /// </summary>
    protected int wasteOnMode;
    protected float saveSpeedRadialBeforePause;
    protected float actualRadialSpeed;
    protected float saveSpeedLinearBeforePause;
    protected float actualLinearSpeed;

    public Mode()
    {
        // Kept until ModeManager replaces this mode and calls release; only the current mode
        // reads the counter.
        Waste.onWasteDestroyEvent += handleWasteDestroy;
    }

    void handleWasteDestroy(Waste waste) => wasteOnMode--;

    public void release()
    {
        Waste.onWasteDestroyEvent -= handleWasteDestroy;
    }

    public abstract void play();
    public abstract void stopAndNext();

    public virtual void init()
    {
       
        modeStarted();
    }

    /// <summary>
    /// On pause the current speeds are saved and set to zero; on resume the saved values are
    /// restored. Both paths then publish the speeds again, for example radial 1.5 becomes 0 when
    /// paused and 0 becomes 1.5 when resumed.
    /// </summary>
    public void pause(GameData currentGame)
    {
        if (currentGame.isPause())
        {
            saveSpeedRadialBeforePause = actualRadialSpeed;
            actualRadialSpeed = 0;
            saveSpeedLinearBeforePause = actualLinearSpeed;
            actualLinearSpeed = 0;
        }
        else
        {
            actualRadialSpeed = saveSpeedRadialBeforePause;
            actualLinearSpeed = saveSpeedLinearBeforePause;
        }

        setSpeedRadialConveyor(actualRadialSpeed);     
        setSpeedLinearConveyor(actualLinearSpeed);
    }

    public virtual void stop()
    {

    }   

    /// <summary>
    /// Every speed change passes through here so that onChangeRadialSpeed listeners receive the new
    /// value.
    /// </summary>
    protected void setSpeedRadialConveyor(float speed)
    {
        actualRadialSpeed = speed;
        radialSpeedChanged(actualRadialSpeed);      
      
    }

    protected void setSpeedLinearConveyor(float speed)
    {
        actualLinearSpeed = speed;
        linearSpeedChanged(actualLinearSpeed);
    }
 
}
