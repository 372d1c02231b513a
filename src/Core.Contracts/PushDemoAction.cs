/*
 * Names one of two demo actions; the default value is ActionA.
 */
namespace Core.Contracts;

public enum PushDemoAction
{
    ActionA,
    ActionB
}
