namespace IxsaTia {
	public enum MusicType {
		/// <summary>
		/// None is 0; Length must stay last to give the count of music types.
		/// </summary>
		None = 0,
		TitleScreen,
		InGame,
        GameWin_Stage1,
        GameWin_Stage2,
        GameLoss_Stage1,

        Length,

        /// <summary>
        /// Other names for the types above, as the game core calls them; EndOfGame is what plays
        /// during a game that has not been won or lost.
        /// </summary>
        MainMenu = TitleScreen,
        EndOfGame = InGame,
        Victory1 = GameWin_Stage1,
        Victory2 = GameWin_Stage2,
        Loss1 = GameLoss_Stage1
	} //MusicType
}
