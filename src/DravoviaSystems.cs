/*
 * Numbers system identifiers from 33 upward, so LEADERBOARD is 40 and MAX_SYSTEMS is 41.
 */
using UnityEngine;
using Core.Utils;

public class DravoviaSystems {

	public enum Systems {
		DRAVOVIA_SERVER = 33,
		MENU_MEDIATOR,
		RATE_APP_MANAGER,
		GAME_SETTINGS,
		LEVEL_MANAGER,
		FACEBOOK_LOGIN,
		ADVENTURE_PROGRESS,

		LEADERBOARD,

		MAX_SYSTEMS
	}

	public DravoviaSystems() {
	}
}
