/*
 * Shows the menu and logs an analytics design event that names the missing currency, ruby or
 * piastre, and the place where it ran short.
 */
using System.Runtime.CompilerServices;

public class NotEnoughCurrencyMenu : BaseUIMenu
{
	public void Show(string place, bool isRuby = true)
	{
		Show();
		if (isRuby)
		{
			AnalyticsEventsHandler.DesignEvent("Not Enough Currency:Ruby, Place - " + place);
		}
		else
		{
			AnalyticsEventsHandler.DesignEvent("Not Enough Currency:Piastre, Place: " + place);
		}
	}
}
