public class TStageData
{
    //! AppData.GetStageState : 0 locked / 1 open (first-clear reward still to give) / 2 cleared
    public enum STATE
    {
        /// <summary>
        /// Lock is pinned to 0, so the next two members follow as 1 and 2.
        /// </summary>
        Lock = 0,
        Complete,
        Uncomplete,
    }
}
