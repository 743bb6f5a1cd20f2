/*
 * Callback that receives a car index with its Unity Rigidbody and the Collision it took part in.
 */
namespace DORNEMEX.CarManager
{
  public interface ICarCollisionListener
  {
    void NotifyCollision(int car_idx, UnityEngine.Rigidbody rb, UnityEngine.Collision c);
  }
}
