/*
 * Lists the vault actions as deposit and withdraw pairs for currency, minerals and blueprints.
 */
namespace BeltaZa.PeldaTor.Core.Squadrons;

public enum SquadronVaultActionType
{
	/// <summary>
	/// Deposits take even values and withdrawals take odd ones.
	/// </summary>
	DepositCurrency = 0,
	WithdrawCurrency = 1,
	DepositMinerals = 2,
	WithdrawMinerals = 3,
	DepositBlueprint = 4,
	WithdrawBlueprint = 5
}
