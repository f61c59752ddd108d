/*
 * Battle events a sound listener can subscribe to. The shell shoot and shell explode events pass
 * an EntityType, and ship destruction passes a ShipType. Every other event carries no data.
 */
using AstroLords.Domain;
using System;

public interface IBattleSoundSource
{
	event Action<EntityType> OnShellShoot;

	event Action<EntityType> OnShellExplode;

	event Action OnShipHPDamaged;

	event Action OnShipShieldDamaged;

	event Action<ShipType> OnShipDestroyed;

	event Action OnShellsCollided;

	event Action OnBlackHoleCreated;

	event Action OnBlackHoleDestroyed;

	event Action OnRespawn;

	event Action OnJoin;

	event Action OnSurprizePicked;

	event Action OnConstructionCreated;

	event Action OnStarbasePortalCreated;

	event Action OnBlackHoleActive;

	event Action OnStarbasePortalActive;
}
