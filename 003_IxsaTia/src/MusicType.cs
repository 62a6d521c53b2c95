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

        Length
	} //MusicType
}
