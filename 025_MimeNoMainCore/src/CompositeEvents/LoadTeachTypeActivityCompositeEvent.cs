using MimeNo.Utilities.Model;
using Prism.Events;

namespace MimeNo.MainCore.CompositeEvents
{
    /// <summary>
    /// 加载活动复合事件
    /// </summary>
    public class LoadTeachTypeActivityCompositeEvent : PubSubEvent<TeachType>
    {
    }
}
