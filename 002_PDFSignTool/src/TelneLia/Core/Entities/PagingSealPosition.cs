namespace TelneLia.Core.Entities
{
    /// <summary>
    /// Where the paging seal (骑缝章) stands on each page.
    /// </summary>
    public enum PagingSealPosition
    {
        PaperAngle = 0
    }
}
