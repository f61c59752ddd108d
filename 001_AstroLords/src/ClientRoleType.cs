/*
 * Twelve client roles numbered by position, from GAMER 0 to TESTER 11, so reordering them changes
 * their numbers.
 */
using Beebyte.Obfuscator;

[Skip]
public enum ClientRoleType
{
	GAMER,
	CONFIGURATOR,
	GAME_MASTER,
	PAYMENT,
	GAMER_CREATOR,
	CHARGER,
	CHAT_MODERATOR,
	GAME_MODERATOR,
	MAIN_GAME_MASTER,
	SUPPORTER,
	ADMINISTRATION,
	TESTER
}
