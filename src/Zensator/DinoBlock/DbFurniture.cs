/*
 * Wraps a furniture model under a parent object whose BoxCollider is fitted to the model's bounds,
 * and saves or loads its background layer as a single int. Instantiate clones a template, wraps
 * the clone in a new DbFurniture and places it. AttachModel reparents a model, refits the collider
 * and can offset the model by its bounds. UpdateBoundingBox creates the collider when it is first
 * needed and caches it in _boundingBox.
 */
using System.IO;
using UnityEngine;

namespace Zensator.DinoBlock
{
  public class DbFurniture : DbBaseObject
  {
    [HideInInspector]
    public string AssetName = "";
    public Sprite Icon;
    protected eBackgroundLayer _layer = eBackgroundLayer.Wall;

    public eBackgroundLayer Layer { get => _layer;  set => _layer = value; }

    private BoxCollider _boundingBox;

    /// <summary>
    /// The first read creates the collider and sizes it as well.
    /// </summary>
    public BoxCollider BoundingBox { get { if (null == _boundingBox) _boundingBox = UpdateBoundingBox(); return _boundingBox; } }

    private int _snapRotateIndex;

    public virtual void Awake()
    {

    }

    /// <summary>
    /// Writes only the layer. ReadStream must read the same fields in the same order, so a subclass
    /// that overrides one should override the other.
    /// </summary>
    public virtual bool WriteStream(BinaryWriter writer)
    {
      writer.Write((int)_layer);
      return true;
    }

    public virtual bool ReadStream(float fileVersion, BinaryReader reader)
    {
      _layer = (eBackgroundLayer)reader.ReadInt32();
      return true;
    }

    internal DbFurniture Instantiate(Vector3 position, Quaternion rotation, Transform parentTM = null)
    {
      // Clones this object as the model of a new furniture object; the clone keeps template
      // components and is activated even if the template was inactive.
      var go = Instantiate(this.gameObject);
      go.SetActive(true);
      // The wrapper is always a plain DbFurniture, even when the template is a subclass.
      var f = new GameObject(go.name).AddComponent<DbFurniture>();
      f.AssetName = AssetName;
      f.AttachModel(go, true);
      // Without a parent argument the furniture goes beside the template.
      f.transform.SetParent(parentTM ?? this.transform.parent);
      f.transform.localPosition = position;
      f.transform.localRotation = rotation;

      return f;
    }

    public virtual void SnapRotate()
    {
      // Turns 45 degrees about the local up axis, so eight calls make a full turn.
      transform.Rotate(0f, 45f, 0f, Space.Self);
      _snapRotateIndex++;
    }

    public virtual void AttachModel(GameObject modelGO, bool updateModelCenter)
    {
      if (null != _boundingBox)
      {
        // Removes the old collider so that UpdateBoundingBox adds a fresh one sized to the new
        // model.
        DestroyImmediate(_boundingBox);
      }

      JUtil.SetParent(transform, modelGO.transform);

      var bounds = UpdateBoundingBox();

      if (updateModelCenter)
      {
        // Moves the bounds centre to the origin and then raises it by half the height. For
        // example, bounds centred at (1, 2, 0) with height 4 give an offset of (-1, 0, 0).
        var mpos = -bounds.center;
        mpos.y += bounds.size.y / 2f;
        modelGO.transform.localPosition = mpos;

        // Refits the collider, because moving the model changed its bounds.
        UpdateBoundingBox();
      }
    }

    public void DrawBoundingBox()
    {
    }

    public BoxCollider UpdateBoundingBox()
    {
      if (null == _boundingBox)
      {
        _boundingBox = gameObject.GetOrAddComponent<BoxCollider>();
      }

      var r = JUtil.FindBoundingBox(gameObject);
      _boundingBox.center = r.center;
      _boundingBox.size = r.size;

      return _boundingBox;
    }
  }
}
