/*
 * Switches on only the placeholder object that matches the given entity type; any type other than
 * Artifact, Officer or Improve leaves all three hidden.
 */
using UnityEngine;

namespace AstroLords.Shop {
  public class IdentifyablePlaceHolderView : MonoBehaviour {
    [SerializeField] private GameObject _artifactPlaceHolder;
    [SerializeField] private GameObject _officerPlaceHolder;
    [SerializeField] private GameObject _improvePlaceHolder;
    
    public void Init(EntityType cardType) {
      _artifactPlaceHolder.SetActive(cardType == EntityType.Artifact);
      _officerPlaceHolder.SetActive(cardType == EntityType.Officer);
      _improvePlaceHolder.SetActive(cardType == EntityType.Improve);
    }
  }
}
