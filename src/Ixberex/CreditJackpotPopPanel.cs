namespace Ixberex
{
    /// <summary>The pop-up of the jackpot item won: the description of its TDCreditJackpotItem row.</summary>
    public class CreditJackpotPopPanel : CreditCommonPopPanel
    {
        protected override string GetMsg(object[] args)
        {
            return TDCreditJackpotItemTable.GetData((int)args[0]).des;
        }
    }
}
