/*
 * Builds a button's action description from a LitJson object: its id, the action payload, the
 * target widget, the action type and a list of trigger animations. LoadButtonData reads the
 * top-level keys. When an action object is present, it passes that object's triggers array to
 * LoadTriggerActionData, which turns each element into a TriggerAction holding one
 * WidgetGroupAnimation. Keys that are missing leave the matching fields unchanged.
 */
using System;
using System.Collections.Generic;

public class FloatButton
{ 
    /// <summary>
    /// Stays NONE unless the action object carries a type.
    /// </summary>
    public ActionType actionType = ActionType.NONE;
    public int actionIndex;
    public LitJson.JsonData buttonActionData;

    public String buttonID;
    public String trgggerWidgetID;
    public int loopType;
    public List<TriggerAction> buttonTriggerArray ;

    public void LoadButtonData(LitJson.JsonData buttonJsonData)
    {
        if (buttonJsonData == null)
        {
            return;
        }
        System.Collections.IDictionary mButtonData = buttonJsonData.EnsureDictionary();
        if (mButtonData.Contains("id"))
        {
            buttonID = (String)buttonJsonData["id"];
        }

    
        if (mButtonData.Contains("action"))
        {
            LitJson.JsonData actionData = buttonJsonData["action"];
            if (actionData != null)
                buttonActionData = actionData;
        }

        // This checks the field, not a local, so when this call's JSON has no action, a payload
        // kept from an earlier call is parsed again.
        if (buttonActionData != null)
        {
            System.Collections.IDictionary dic = buttonActionData.EnsureDictionary();
            if (dic.Contains("widget_id"))
            {
                // 关联一级列表的widget id
                trgggerWidgetID = (string)buttonActionData["widget_id"];
            }
            if (dic.Contains("type"))
            {
                // The integer is cast straight to ActionType, so the JSON number must match the
                // enum's underlying value.
                int actionTypeInt = (int)buttonActionData["type"];
                actionType = (ActionType)actionTypeInt;
            }
            if (dic.Contains("triggers"))
            {
                LitJson.JsonData triggerData = buttonActionData["triggers"];
                LoadTriggerActionData(triggerData);
            }
        }
    }

    void LoadTriggerActionData(LitJson.JsonData triggerAnimations)
    {
        // A triggers value that is not an array, or is empty, leaves buttonTriggerArray as it was,
        // which is null on a fresh button.
        if (triggerAnimations.IsArray && triggerAnimations.Count > 0)
        {
            buttonTriggerArray = new List<TriggerAction>();
            for (int i = 0; i < triggerAnimations.Count; i++)
            {
                LitJson.JsonData triggerAnimation = triggerAnimations[i];
                if (triggerAnimation != null)
                {
                    TriggerAction ta = new TriggerAction();

                    System.Collections.IDictionary dic = triggerAnimation.EnsureDictionary();
                    if (dic.Contains("widget_id"))
                    {
                        String triggerWidgetID = (string)triggerAnimation["widget_id"];
                        ta.triggerWidgetID = triggerWidgetID;
                    }

                    // The same JSON element feeds both the widget id above and the group
                    // animation, so each trigger gets exactly one animation.
                    WidgetGroupAnimation triggerAnimationItem = new WidgetGroupAnimation();
                    triggerAnimationItem.LoadGroupAnimation(triggerAnimation);
                    ta.widgetTriggerAnimations.Add(triggerAnimationItem);

                    buttonTriggerArray.Add(ta);
                }
            }
        }
    }
}
