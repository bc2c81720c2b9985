//사고팔 수 있는 것
public interface ITradable {
}
