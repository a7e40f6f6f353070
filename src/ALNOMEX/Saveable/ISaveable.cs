/*
 * Object that writes itself through a save parameter and reads itself back through a load
 * parameter.
 */
namespace ALNOMEX.Saveable
{
	public interface ISaveable
	{
		void Load(ISaveableParamLoad param);

		void Save(ISaveableParamSave param);
	}
}
