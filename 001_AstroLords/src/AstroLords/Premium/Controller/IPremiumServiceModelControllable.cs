/*
 * Mutates a collection of premium services keyed by long id. The per-service calls mirror the
 * durable, auto-espionage and auto-exploration controls, and add the id to pick the service.
 */
using Astrolords.Datatypes;
using System.Collections;
namespace AstroLords.Premium.Controller
{
	public interface IPremiumServiceModelControllable
	{
		void InitServices(ArrayList data);

		void AddServices(ArrayList data);

		PremiumService AddService(CommandData data);

		void RemoveService(long id);

		void Prolong(long id, string intervalName, long serverTime);

		void SetAutoProlong(long id, bool enabled);

		void SetSuspended(long id, bool suspended);

		PremiumService GetService(long id);

		void SetSpies(long id, int spies);

		void SetPilots(long id, int pilots);
	}
}
