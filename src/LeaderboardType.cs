public enum LeaderboardType
{
    Global,
    ArroundYou,
    Friends
}
