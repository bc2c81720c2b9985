using System;
using System.Collections.Generic;
using static JLang;

[Serializable]
public class Story {
    public Requirement requirement; // 해당 스토리의 발생조건. (ex 특정 시점 이전이 발생했다, 특정 인물의 특정 대사가 있었다 등.)
    public List<List<Data>> dials;
}
