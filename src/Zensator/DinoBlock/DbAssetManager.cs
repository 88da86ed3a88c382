/*
 * Awake stores this component as the shared Instance and collects every DbFurniture below it,
 * inactive ones included. Each asset is tagged with its GameObject name so GetFurnitureAsset can
 * look it up.
 */
using System.Linq;
using UnityEngine;

namespace Zensator.DinoBlock
{
  public class DbAssetManager : DbBaseObject
  {
    public static DbAssetManager Instance;

    public static DbFurniture[] FurnitureAssets;

    public void Awake()
    {
      Instance = this;

      FurnitureAssets = gameObject.GetComponentsInChildren<DbFurniture>(true);
      foreach (var asset in FurnitureAssets)
        asset.AssetName = asset.name;
    }

    public static DbFurniture GetFurnitureAsset(string name)
    {
      // Returns null when no name matches; if names repeat, the first match wins.
      return FurnitureAssets.FirstOrDefault(ta => name == ta.AssetName);
    }
  }
}
