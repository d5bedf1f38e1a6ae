/*
 * Serializes one stage's tile grids and resource totals into a SimpleJSON object, writing each
 * grid as an array of rows indexed by the first dimension.
 */
using SimpleJSON;

public class StageDataRecord
{
    public int Stage;
    public int[,] TileTypes;
    public float[,] TileHealth;
    public bool[,] TileVisible;
    public float Yield;
    public float Money;
    public float Environment;

    public JSONClass ToJson()
    {
        JSONClass data = new JSONClass();

        var tiletypeArray = new JSONArray();
        var tilehealthArray = new JSONArray();
        var tilevisArray = new JSONArray();

        // All three grids are walked with TileTypes' bounds, so TileHealth and TileVisible must be
        // at least as large in both dimensions.
        for (int x = 0; x < TileTypes.GetLength(0); x++)
        {
            var thisRowArray = new JSONArray();
            var thisRowArrayHealth = new JSONArray();
            var thisRowArrayVis = new JSONArray();
            for (int y = 0; y < TileTypes.GetLength(1); y++)
            {
                thisRowArray.Add(new JSONData(TileTypes[x, y]));
                thisRowArrayHealth.Add(new JSONData(TileHealth[x, y]));
                // Visibility is written as the number 1 or 0, not as a JSON boolean.
                thisRowArrayVis.Add(new JSONData(TileVisible[x, y] ? 1 : 0));
            }
            tiletypeArray.Add(thisRowArray);
            tilehealthArray.Add(thisRowArrayHealth);
            tilevisArray.Add(thisRowArrayVis);
        }

        data["TileTypes"] = tiletypeArray;
        // The health grid is stored under the plural key "TileHealths".
        data["TileHealths"] = tilehealthArray;
        data["TileVisible"] = tilevisArray;
        data["Yield"] = new JSONData(Yield);
        data["Money"] = new JSONData(Money);
        data["Environment"] = new JSONData(Environment);

        return data;
    }
}
