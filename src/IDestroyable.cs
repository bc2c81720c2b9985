//피해를 받아 파괴될 수 있는 것 (Controllable, Destroyable)
public interface IDestroyable {
}
