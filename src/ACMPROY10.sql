-- Projects, as cursor P005K2 of aprc_retornar_graf02 counts them. ProyFchSol holds a date in the text
-- form of a bound DateTime, 'YYYY-MM-DD 00:00:00'.
CREATE TABLE ACMPROY10 (
	ProyId INTEGER PRIMARY KEY,
	ProyFchSol DATETIME,
	ProyTipo CHAR(1),
	ProyEstado CHAR(1),
	ProyEstReg CHAR(1),
	ProyTipoAreaGraf VARCHAR(40)
);
