namespace DrariBex.Common.TipWindow
{
    public enum MessageBoxState
    {
        Tip,
        Tip1,
        Warnning,
        Question,
        QuestionYesNo,
        QuestionWarnning,
        OK
    }
}
