/*
 * Extends the notification action contract with an event that carries a PushDemoAction.
 */
using System;
using Core.Contracts;

namespace Core.Maui;

public interface IPushDemoNotificationActionService : INotificationActionService
{
    public event EventHandler<PushDemoAction> ActionTriggered;
}
