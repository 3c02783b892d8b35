namespace dalnefen.Toolkit14;

