namespace EvraTo.Mobile.Seafarer.Behaviors
{
    /// <summary>
    /// The email check of the account creation page: the same check as ForgotPwdEmailBehavior
    /// (IsValid, ValidMsg) on a CustomEmailEntry.
    /// </summary>
    public class EmailValidatorBehavior : ForgotPwdEmailBehavior
    {
    }
}
