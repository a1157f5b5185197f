/*
 * Animated on/off switch. A knob tweens along the x axis between two ends, and reaching an end
 * fires the on or off UnityEvent and sends SAVEPLAYERPREFS to store 1 or 0 under key. maxOn
 * decides whether the right end means on. The stored value is read in Start, and the knob is moved
 * to the matching end at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class SwitchMsgUI : UIControllerBase
{
    public RectTransform slider;
    public float spacing;
    public string key;
    [Range(0,1)]
    public int defaultValue;
    /// <summary>
    /// When true, the right end (max) means on. When false, the left end means on.
    /// </summary>
    public bool maxOn;
    private Button clickrect;
    private bool ismax;
    private float maxvalue;
    private float minvalue;

    public UnityEngine.Events.UnityEvent on;
    public UnityEngine.Events.UnityEvent off;
    private void Awake()
    {
        msgids = new ushort[]{
            MsgID.SUBAPPMSGDELETEPROPER,
            MsgID.SUBAPPMSGDELETEALL, 
            MsgID.REFRESHUI,
            MsgID.CHANGEAPPDISPLAYTYPE};//指定自己接受的消息类型
        RegisterSelf(this, msgids);
    }

    private void Start()
    {
        //defaultValue == 0 off defaultValue == 1 on
        defaultValue = PlayerPrefs.GetInt(key, defaultValue);
        if (maxOn)
        {
            // Example: maxOn true with a stored 1 starts at max. maxOn false with a stored 0 also
            // starts at max, because there max means off.
            ismax = defaultValue == 1;
        }
        else
        {
            ismax = defaultValue == 0;
        }
        clickrect = GetComponent<Button>();
        clickrect.onClick.AddListener(switchState);
        float sliderwidth = slider.rect.width;
        float rectwidth = GetComponent<RectTransform>().rect.width;
        // Example: a 120-wide control with a 50-wide knob and spacing 5 gives max = 65 and min =
        // 5.
        maxvalue = rectwidth - sliderwidth - spacing;
        minvalue = spacing;
        // The first move also fires on/off and sends a save request, so listeners see the starting
        // value.
        if (ismax)
        {
            MoveToMax();
        }
        else
        {
            MoveToMin();
        }
    }


    private void switchState()
    {
        // ismax only changes when a tween completes, so a second click within the 0.3 s animation
        // aims at the same end again.
        if (!ismax)
        {
            MoveToMax();
        }
        else {
            MoveToMin();
        }
    }

    private void MoveToMax()
    {
        slider.DOLocalMoveX(maxvalue, 0.3f).OnComplete(
            () =>
            {
                ismax = true;
                if (maxOn)
                {
                    open();
                }
                else
                {
                    close();
                }
            }
            );
    }
    private void MoveToMin()
    {
        slider.DOLocalMoveX(minvalue, 0.3f).OnComplete(
            () =>
            {
                ismax = false;
                if (!maxOn)
                {
                    open();
                }
                else
                {
                    close();
                }
            }
            );
    }

    private void open()
    {
        on.Invoke();
        SendMsg(new ObjectMessage(MsgID.SAVEPLAYERPREFS,new PlayerPrefsBean(key,1,true)));
    }

    private void close() {
        off.Invoke();
        SendMsg(new ObjectMessage(MsgID.SAVEPLAYERPREFS, new PlayerPrefsBean(key, 0, true)));
    }

    /// <summary>
    /// Accepts its subscribed messages, takes no action for any of them, and returns true.
    /// </summary>
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MsgID.SUBAPPMSGDELETEPROPER:
                
                break;
            case MsgID.CHANGEAPPDISPLAYTYPE:
                
                break;
        }


        return true;
    }
}
