/// <summary>
/// A search for replay videos of a mission.
/// </summary>
public class ReplayVideoRequest
{
    public enum SortElement
    {
        CreatedAt,
        Views,
        Likes,
        Custom
    }

    public int missionId;
    public int limit;
    public SortElement sortElement;
    /// <summary>
    /// The metadata field to sort by when sortElement is Custom.
    /// </summary>
    public string customSortElement;
    public bool sortAscending;
    /// <summary>
    /// Extra metadata conditions, as JSON members without the outer braces.
    /// </summary>
    public string filters;

    public string QueryString()
    {
        string filter = "{\"metadata.missionId\":\"" + missionId + "\"";
        if (!string.IsNullOrEmpty(filters))
        {
            filter += "," + filters;
        }
        filter += "}";

        string sort;
        switch (sortElement)
        {
            case SortElement.Views:
                sort = "views";
                break;
            case SortElement.Likes:
                sort = "likes";
                break;
            case SortElement.Custom:
                sort = customSortElement;
                break;
            default:
                sort = "created_at";
                break;
        }

        return "filter=" + filter + "&limit=" + limit + "&sort=" + sort + (sortAscending ? ":asc" : ":desc");
    }
}
