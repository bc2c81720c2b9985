//강화할 수 있는 것
public interface IUpgradable {
}
