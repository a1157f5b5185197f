/*
 * Lets the user enter one URL and a comma-separated list of app IDs, remembers both in
 * PlayerPrefs, and on submit sends one AppInfoBean per ID in a single import message. Message
 * 15076 opens the panel and 15077 closes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomSubAppPanelUI : PanelUIBehaviour
{
    private InputField bucketinput;
    private InputField appidinput;
    private Button submitBT;
    public CustomSubAppPanelUI()
    {
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        this.msgids = new ushort[]
        {
            15076,
            15077
        };
        RegisterSelf(this, this.msgids);
    }

    private void Start()
    {
        this.bucketinput = base.GetUI("list/UriInputField").GetComponent<UnityEngine.UI.InputField>();
        this.appidinput = base.GetUI("list/SubAppidInputField").GetComponent<UnityEngine.UI.InputField>();
        // A saved value wins; when no key exists yet, the text already in the field is kept as the
        // default.
        this.bucketinput.text = PlayerPrefs.GetString("CustomSubAppInfoUrl", this.bucketinput.text);
        this.appidinput.text = PlayerPrefs.GetString("CustomSubAppInfoAppid", this.appidinput.text);
        this.submitBT = base.GetUI("SubmitButton").GetComponent<UnityEngine.UI.Button>();
        this.submitBT.onClick.AddListener(new UnityEngine.Events.UnityAction(this.Submit));
    }

    private void Submit()
    {
        // Pieces are not trimmed: "a, b" gives the IDs "a" and " b", each paired with the same
        // URL.
        string[] appids = this.appidinput.text.Split(new char[]
        {
            ','
        });
        List<AppInfoBean> appInfos = new List<AppInfoBean>();
        for (int i = 0; i < appids.Length; i++)
        {
            AppInfoBean appInfoBean = new AppInfoBean();
            appInfoBean.Cid = appids[i];
            appInfoBean.Url = this.bucketinput.text;
            appInfos.Add(appInfoBean);
        }
        // Both inputs are saved before sending, so the next Start restores exactly what was
        // submitted.
        PlayerPrefs.SetString("CustomSubAppInfoUrl", this.bucketinput.text);
        PlayerPrefs.SetString("CustomSubAppInfoAppid", this.appidinput.text);
        base.SendMsg(new ObjectMessage(OpCode.CMD_Cloudappdataregisterimportapps, appInfos));
    }

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            // 15075 and 15078 fall through with no action; only 15076 and 15077 are registered in
            // Awake.
            case 15075:
                break;
            case 15076:
                base.open(true);
                break;
            case 15077:
                base.close(true);
                break;
            case 15078:
                break;
        }
        return true;
    }

    private void Update()
    {
    }
}
