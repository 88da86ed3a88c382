/*
 * A quarter-view camera controller that reports the House type and stores itself in Instance after
 * the base Awake.
 */
namespace Zensator.DinoBlock
{
  public class DbCameraController_House : DbCameraController_QuarterView
  {
    public static DbCameraController_House Instance = null;

    public override eCameraControllerType ControllerType => eCameraControllerType.House;

    public override void Awake()
    {
      base.Awake();
      Instance = this;
    }
  }
}
