namespace AlvoRo
{
    /// <summary>
    /// The shapes a raid's map is laid out in.
    /// </summary>
    public enum ExplorableType
    {
        Room,
        InnerRoom,
        Hall,
        RombHall,
        CenterHall,
        SemiHall,
        JunctionHoriz,
        JunctionVert,
        WideLittleCorridorHoriz,
        WideSmallCorridorHoriz,
        WideLargeCorridorHoriz,
        WideLittleCorridorVert,
        WideSmallCorridorVert,
        WideLargeCorridorVert
    }
}
