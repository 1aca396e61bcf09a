public enum PageType
{
    MainLobby,
    GamePlay
}
