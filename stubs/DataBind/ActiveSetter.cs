// Stand-in for Data Bind's ActiveSetter (the Data Bind library is not here): plain C#, headless.
namespace Slash.Unity.DataBind.Foundation.Setters
{
    /// <summary>
    ///   Activates or deactivates Target from a bound bool. It keeps listening while disabled, so a Target that is
    ///   its own object can be switched on again.
    /// </summary>
    public class ActiveSetter : GameObjectSingleSetter<bool>
    {
        public ActiveSetter()
        {
            this.StopWhenDisabled = false;
        }

        protected override void OnValueChanged(bool newValue)
        {
            this.Target.SetActive(newValue);
        }
    }
}
