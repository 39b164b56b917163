/*
 * Animates a clock needle that ticks 30 degrees clockwise at a time, driven by game events. The
 * tween is built paused when play starts, runs while the timer has time left, pauses with the
 * game, and resets when the game stops or an arcade mode ends.
 */
using DG.Tweening;
using UnityEngine;

public class TableNeedleTime : MonoBehaviour
{
    [SerializeField]
    private RectTransform _needle;

    private DG.Tweening.Tween _anim;

    private TimerUtils timer;

    private void Awake()
    {
        PanelConfiguration.onPlay += InitNeedleAnim;
        TimerUtils.onTimerChange += PlayAnim;


        GameManager.onPauseGame += PauseAnim;
        GameManager.onStopGame += EndAnim;
        Mode.onModeIsFinish += EndAnim;
    }

    void Start()
    {

    }

    private void OnDestroy()
    {
        GameManager.onPauseGame -= PauseAnim;
        GameManager.onStopGame -= EndAnim;
        PanelConfiguration.onPlay -= InitNeedleAnim;
        TimerUtils.onTimerChange -= PlayAnim;
        Mode.onModeIsFinish -= EndAnim;
    }

    void InitNeedleAnim(GameSettings gameSettings)
    {   
        NeedleAnim();
        _anim.Pause();
    }

    private void NeedleAnim()
    {
        // Each 0.6 s step starts from the current rotation and its OnComplete builds the next
        // step, so _anim always holds the tween now running and Pause, Play and Kill act on it.
        _anim = _needle.DORotate(_needle.rotation.eulerAngles + Vector3.forward * -30f, .6f).SetEase(Ease.OutExpo).OnComplete(NeedleAnim);
    }
    private void PlayAnim(TimerUtils tu)
    {
        timer = tu;
        if (tu.timeLeft != 0)
        {
            _anim.Play();
        }
    }

    private void PauseAnim(GameData gd)
    {
        if (gd.isPause())
        {
            _anim.Pause();
        }
        else
        {
            // On resume the last timer received is checked again, so the needle restarts only if
            // time remains.
            PlayAnim(timer);
        }
    }

    private void EndAnim(Mode mode)
    {
        if (mode is ModeArcade)
        {
            EndAnim();
        }
    }
    private void EndAnim(GameData gd)
    {
        EndAnim();
    }

    private void EndAnim()
    {
        // Kill(false) stops the tween without jumping to its end value, and the needle is then set
        // back upright.
        _anim.Kill(false);
        _needle.rotation = Quaternion.identity;
    }

}
