using System.Collections.Generic;

/// <summary>
/// 关联的触发对象
/// </summary>
public class TriggerAction
{
    /// <summary>
    /// 触发的对象
    /// </summary>
    public string triggerWidgetID;
    /// <summary>
    /// 触发后widget响应的动画表
    /// </summary>
    public List<WidgetGroupAnimation> widgetTriggerAnimations = new List<WidgetGroupAnimation>();
}
