namespace Utils
{
	public enum Menus
	{
		CarSelection,
		MissionMenu,
		IAPShop,
		Casino,
		PrizeMachine
	}
}
